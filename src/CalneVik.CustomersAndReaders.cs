/*
 * Maps customers and sites between the JSON replies of a remote API and C# objects, and adds
 * static fetch helpers for routes, products, prompts, stores and timesheets. Each entity
 * constructor gets a JSON string from a CalneVik fetch method, parses it and copies fields through
 * the getJSONObject* readers. Those readers fall back to -1, 0, an empty string, false or
 * DateTime.MinValue when a field is missing or unreadable. Save and Delete build a URL from
 * getAPIPath(), send asJSON() output through PostRequest or DeleteRequest, and read the "Success",
 * "id" and "Error" keys of the reply. The private fetchers turn an exact record-not-found reply
 * into RallatiaObjectNotFoundException, which several constructors catch to leave an empty object
 * with id 0 that a later Save() creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;


namespace MiroVio
{
    public partial class CalneVik
    {
        /// <summary>
        /// Process-wide settings: being static, one value serves every Customer, Site and request
        /// in the process, and each keeps its default (-1, empty or 0) until calling code assigns
        /// it.
        /// </summary>
        public static int APIClientID = -1;
        public static string APIKey = string.Empty;
        public static string APIPath = string.Empty;
        public static int APIRetries = 0;

        //the API (per client!) tell client that they should be asking pre-defined dropdown questions for Jobs
        public static bool APIDisableJobTypeQuestions = false;

        /// <summary>
        /// The private fetchers compare the whole reply to this text with ==, so only a reply that
        /// matches it character for character becomes RallatiaObjectNotFoundException; any other
        /// error JSON is returned to the caller as an ordinary response string.
        /// </summary>
        private static string errorRecordNotFound = "{\"Error\":\"Record was not found\"}";
        private static string errorRecordsNotFound = "{\"Error\":\"No records found\"}";

        /// <summary>
        /// A customer record whose properties mirror the fields under the "Customer" key of the
        /// API's JSON; id 0 marks a record not yet stored, and that decides whether Save() creates
        /// or updates.
        /// </summary>
        public class Customer
        {
            public int id { get; set; }
            public string external_ref { get; set; }
            public string name { get; set; }
            public string website { get; set; }
            public int status_id { get; set; }
            public int type_id { get; set; }
            public int default_site_id { get; set; }
            public string notes { get; set; }
            public string account_ref { get; set; }
            public bool account_on_hold { get; set; }
            public bool hidden { get; set; }
            /// <summary>
            /// Private, so callers cannot read or set it, yet assignJSON fills it and asJSON sends
            /// it back, so its value round-trips through a fetch and a Save(); the not-found
            /// constructors set it to 0.
            /// </summary>
            private int status { get; set; }

            // default constructor
            public Customer()
            {
                // Gives a new, unsaved customer: id 0 sends the first Save() to the create URL,
                // and account_ref starts empty rather than null.
                id = 0;
                status = 0;
                status_id = 0;
                account_ref = "";
                account_on_hold = false;
                hidden = false;
            }

            ///
            /// <summary>
            /// Get customer details from Workforce API using ID
            /// </summary>
            ///
            /// <param name="customerID">ID of the customer</param>
            /// 
            /// <exception cref="Exception">Unhandled exceptions</exception>
            /// 
            public Customer(int customerID)
            {
                // The fetch runs outside the try and no not-found case is caught here, unlike the
                // external-reference constructor, so any exception from getCustomer, including a
                // not-found one, reaches the caller.
                string result = CalneVik.getCustomer(customerID);
                try
                {
                    JObject values = JObject.Parse(result);
                    assignJSON(values);
                }
                catch (Exception e) { throw e; }
            }

            ///
            /// <summary>
            /// Get customer details from Workforce API using external reference
            /// </summary>
            ///
            /// <param name="extref">External Reference of the customer</param>
            /// 
            /// <exception cref="Exception">Unhandled exceptions</exception>
            /// 
            public Customer(string extref)
            {
                try
                {
                    // When the lookup raises RallatiaObjectNotFoundException, the catch below
                    // leaves every field at its type default (id 0, strings null, because the
                    // default constructor is not run), so the caller must fill in fields,
                    // external_ref included, before Save() creates the customer.
                    string result = CalneVik.getCustomer(extref);
                    JObject values = JObject.Parse(result);
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException) { status = 0; }
                catch (Exception e) { throw e; }
            }


            public Customer(JObject values)
            {
                try
                {
                    // Takes an already parsed reply, so a caller that holds a list element can
                    // build a customer without another request; the object must carry a "Customer"
                    // key for the readers to work.
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException) { status = 0; }
                catch (Exception e) { throw e; }
            }


            // convert the JSON object into the class properties
            private void assignJSON(JObject values)
            {
                // Reads each field from the "Customer" object inside values; missing ints become
                // -1 and missing strings empty, so a reply without "default_site_id", for example,
                // leaves default_site_id at -1 rather than 0.
                try
                {
                    this.id = getJSONObjectInt(values, "Customer", "id");
                    this.external_ref = getJSONObjectString(values, "Customer", "external_ref");
                    this.name = getJSONObjectString(values, "Customer", "name");
                    this.website = getJSONObjectString(values, "Customer", "website");

                    this.status_id = getJSONObjectInt(values, "Customer", "status_id");
                    this.type_id = getJSONObjectInt(values, "Customer", "type_id");
                    this.default_site_id = getJSONObjectInt(values, "Customer", "default_site_id");

                    this.notes = getJSONObjectString(values, "Customer", "notes");
                    this.account_ref = getJSONObjectString(values, "Customer", "account_ref");
                    // The API sends these flags as numbers: 1 gives true, while 0, any other
                    // number or a missing field (read as -1) gives false.
                    this.account_on_hold = (getJSONObjectInt(values, "Customer", "account_on_hold") == 1);
                    this.hidden = (getJSONObjectInt(values, "Customer", "hidden") == 1);
                    this.status = getJSONObjectInt(values, "Customer", "status");
                }
                catch (Exception e) { throw e; }
            }

            ///
            /// <summary>
            /// Deletes a customer
            /// If the customer does not exist, then return False
            /// If the entity is deleted, then return True
            /// </summary>
            ///
            /// <returns>True: entity deleted, False: not deleted (probably because it does not exist</returns>
            /// 
            public bool Delete()
            {
                string url = getAPIPath() + "/customer/" + this.id.ToString();
                string response = CalneVik.DeleteRequest(url, "");
                // Parsing inside the try means an empty or non-JSON reply returns false instead of
                // throwing; a reply carrying neither "Error" nor "Success" falls through and
                // returns true.
                try
                {
                    JObject result = JObject.Parse(response);
                    // An "Error" reply, such as a customer that does not exist, is "not deleted".
                    if (result["Error"] != null) return false;
                    if (result["Success"] != null)
                    {
                        if (this.id == 0) this.id = Convert.ToInt32((string)result["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Saves a customer
            /// If the customer does not exist, then create a new one
            /// If the entity is saved successfully, then return the new ID via the return value
            /// </summary>
            /// <returns>Success or Error response</returns>
            /// <exception cref="Exception">Unhandled exceptions</exception>
            public int Save()
            {
                // The id picks create or update: with id 0 the customer is posted to APIPath +
                // "/customers"; with id 42 it goes to APIPath + "/customer/42".
                string url = getAPIPath() + (this.id == 0 ? "/customers" : "/customer/" + (this.id.ToString()));
                string response = CalneVik.PostRequest(url, this.asJSON());
                try
                {
                    JObject result = JObject.Parse(response);
                    if (result["Success"] != null)
                    {
                        // Only a create replaces id; an update keeps the existing id even if the
                        // reply carries another one. The reply's id is read as text and converted,
                        // so "57" gives 57.
                        if (this.id == 0) this.id = Convert.ToInt32((string)result["id"]);
                    }

                    // Checked after Success, so a reply with both keys still throws, though by
                    // then a new id may already be stored on this object.
                    if (result["Error"] != null)
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(result));
                    }
                }
                catch (Exception e) { throw e; }
                // Returns the id held after the reply, which is the new id after a create and the
                // unchanged id after an update.
                return this.id;
            }

            // conver the properties into a JSON object
            public string asJSON()
            {
                // Builds the same {"Customer":{...}} shape that assignJSON reads, so a fetched
                // customer round-trips; booleans go out as 1 or 0 to match the == 1 reads, so
                // hidden true is sent as "hidden": 1.
                JObject result = new JObject(
                    new JProperty("Customer", new JObject
                       (new JProperty("id", this.id),
                        new JProperty("external_ref", this.external_ref),
                        new JProperty("name", this.name),
                        new JProperty("website", this.website),
                        new JProperty("status_id", this.status_id),
                        new JProperty("type_id", this.type_id),
                        new JProperty("default_site_id", this.default_site_id),
                        new JProperty("notes", this.notes),
                        new JProperty("account_ref", this.account_ref),
                        new JProperty("account_on_hold", ((this.account_on_hold) ? 1 : 0)),
                        new JProperty("hidden", this.hidden ? 1 : 0),
                        new JProperty("status", this.status)
                       ))
                    );
                return result.ToString();
            }


            /// <summary>
            /// This method is used to retrieve all the sites that are associated with a customer
            /// </summary>
            /// <returns>List of sites</returns>
            /// <exception cref="Exception">Unhandled exceptions</exception>
            public List<Site> getSites()
            {
                List<Site> returnSites = new List<Site>();

                // Each listed site costs one more request, because only Site.id is taken from the
                // list and Site(int) fetches the full record; the list order is kept.
                string result = CalneVik.getCustomerSites(this.id);
                // The reply must be a JSON array; an object reply makes JArray.Parse throw, and
                // that exception is not caught in this method.
                JArray sites = JArray.Parse(result);

                // Note sites are made up of the Site and any enttity question answers
                for (int i = 0, n = sites.Count; i < n; i++)
                {
                    JObject theSite = (JObject)sites[i];
                    // Only id is read from the "Site" object of each element; the rest of the
                    // element is not used here.
                    int siteID = CalneVik.getJSONObjectInt(theSite, "Site", "id");

                    try
                    {
                        // A site whose fetch raises RallatiaObjectNotFoundException is skipped by
                        // the catch below, so the returned list can be shorter than the array; any
                        // other exception still propagates.
                        CalneVik.Site s = new CalneVik.Site(siteID);
                        returnSites.Add(s);
                    }
                    catch (CalneVik.RallatiaObjectNotFoundException)
                    {
                        //ignore missing sites
                    }
                }

                return returnSites;
            }

            public int addSite(Site newSite)
            {
                // A site with a positive id is addressed by that id under the customer, so
                // customer 7 and site 15 give APIPath + "/customer/7/sites/15"; a site with id 0
                // or less is posted to APIPath + "/customer/7/sites".
                string url = getAPIPath() + "/customer/" + this.id.ToString() + "/sites" + ((newSite.id > 0) ? "/" + newSite.id.ToString() : "");
                string response = CalneVik.PostRequest(url, newSite.asJSON());
                try
                {
                    JObject result = JObject.Parse(response);
                    if (result["Success"] != null)
                    {
                        // Unlike Save(), the id is replaced on any Success reply, even when the
                        // site already had one, and the change is made to the caller's Site
                        // object.
                        newSite.id = Convert.ToInt32((string)result["id"]);
                    }

                    if (result["Error"] != null)
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(result));
                    }
                }
                catch (Exception e) { throw e; }
                // Returns the id now stored on newSite, the same value the caller sees on that
                // object.
                return newSite.id;
            }

            public void removeSite(Site theSite)
            {
                // Detaches the site from this customer; the site itself stays.
                string url = getAPIPath() + "/customer/" + this.id.ToString() + "/sites/" + theSite.id.ToString();
                string response = CalneVik.DeleteRequest(url, "");
                try
                {
                    // Only an "Error" key counts as failure, and it throws
                    // ValidationFailureException; any other parsed reply returns normally, and a
                    // reply that is not JSON throws from the parse.
                    JObject result = JObject.Parse(response);
                    if (result["Error"] != null)
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(result));
                    }
                }
                catch (Exception e) { throw e; }
            }

            public bool updateExtraAnswer(int entityQuestionID, string value)
            {
                // Customer 7 and question 3 give APIPath + "/saveentityanswer/customer/7/3", with
                // a body of the form {"EntityAnswer":{"value":...}} carrying the given text.
                string url = getAPIPath() + "/saveentityanswer/customer/" + this.id.ToString() + "/" + entityQuestionID.ToString();
                JObject rootObject = new JObject(
                    new JProperty("EntityAnswer",
                        new JObject(
                            new JProperty("value", value)
                        )
                    )
                );

                string dataJSON = rootObject.ToString();
                string response = CalneVik.PostRequest(url, dataJSON);
                try
                {
                    JObject result = JObject.Parse(response);

                    if (result["Success"] != null)
                    {
                    }

                    if (result["Error"] != null)
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(result));
                    }
                }
                catch (Exception e) { throw e; }

                // Returns true whenever no exception occurred; failures surface as exceptions and
                // never as a false result.
                return true;
            }
        }




        public partial class Site
        {
            /// <summary>
            /// A site record mirroring the fields under the "Site" key; as with Customer, id 0
            /// means not yet stored and makes Save() post to the create URL.
            /// </summary>
            public int id { get; set; }
            public string external_ref { get; set; }
            public string name { get; set; }
            public string address_1 { get; set; }
            public string address_2 { get; set; }
            public string city { get; set; }
            public string county { get; set; }
            public string postcode { get; set; }
            public string country { get; set; }
            public string telephone { get; set; }
            public string what_three_words { get; set; }
            public string fax { get; set; }
            public string email { get; set; }
            public string notes { get; set; }
            public bool site_hidden { get; set; }
            public string site_notes { get; set; }
            public string site_ref { get; set; }
            public string hazards { get; set; }
            /// <summary>
            /// Private like Customer.status: filled from JSON, not exposed, set to 0 by the
            /// not-found constructors.
            /// </summary>
            private int status { get; set; }
            public bool auto_email_enabled { get; set; }
            public string auto_email_addresses { get; set; }

            // default constructor
            public Site()
            {
                // Starts an unsaved site with empty country, references and e-mail list; the other
                // strings stay null until set.
                id = 0;
                country = "";
                site_hidden = false;
                auto_email_enabled = false;
                auto_email_addresses = "";

                external_ref = "";
                site_ref = "";
                
            }


            ///
            /// <summary>
            /// Get site details from Workforce API using External Reference
            /// </summary>
            ///
            /// <param name="external_ref">External Reference for the site</param>
            /// 
            /// <exception cref="Exception">Unhandled exceptions</exception>
            /// 
            /// <returns>New Entity is id set to 0, Saved Entitiy: id is greater than 0</returns>
            /// 
            public Site(string external_ref)
            {
                try
                {
                    // When the lookup raises RallatiaObjectNotFoundException the site keeps its
                    // type defaults with id 0, and external_ref stays null because it is only ever
                    // set from JSON here.
                    string result = CalneVik.getSite(external_ref);
                    assignJSON(result);
                }
                catch (RallatiaObjectNotFoundException) { status = 0; }
                catch (Exception e) { throw e; }

            }



            ///
            /// <summary>
            /// Get site details from Workforce API using address details
            /// </summary>
            ///
            /// <param name="address_1">First line of address</param>
            /// <param name="address_2">Second line of address (optional)</param>
            /// <param name="city">Town or City</param>
            /// <param name="county">County</param>
            /// <param name="postcode">Postcode (no spaces)</param>
            /// 
            /// <exception cref="Exception">Unhandled exceptions</exception>
            /// 
            /// <returns>New Entity is id set to 0, Saved Entitiy: id is greater than 0</returns>
            /// 
            public Site(string address_1, string address_2, string city, string county, string postcode)
            {
                try
                {
                    // All five parts go to getSiteUsingAddress; when it raises
                    // RallatiaObjectNotFoundException the site keeps its type defaults, id 0
                    // included, and the address fields stay null, so they must be set before
                    // Save().
                    string result = CalneVik.getSiteUsingAddress(address_1, address_2, city, county, postcode);
                    assignJSON(result);
                }
                catch (RallatiaObjectNotFoundException) { status = 0; }
                catch (Exception e) { throw e; }
            }




            ///
            /// <summary>
            /// Get site details from Workforce API using ID
            /// </summary>
            ///
            /// <param name="siteID">ID of the site</param>
            /// 
            /// <exception cref="Exception">Unhandled exceptions</exception>
            /// 
            public Site(int siteID)
            {
                // Any exception from getSite, including RallatiaObjectNotFoundException, reaches
                // the caller; Customer.getSites() relies on that to skip a missing site.
                string result = CalneVik.getSite(siteID);

                try
                {
                    assignJSON(result);
                }
                catch (Exception e) { throw e; }
            }


            public Site(JObject values)
            {
                try
                {
                    // Expects an already parsed object with a "Site" key, as used for list
                    // elements, so no request is made.
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException) { status = 0; }
                catch (Exception e) { throw e; }
            }

            // convert the JSON string object into the class properties
            private void assignJSON(string JSON)
            {
                // The string must be a JSON object; text that does not parse throws from
                // JObject.Parse.
                JObject values = JObject.Parse(JSON);
                assignJSON(values);
            }


            // convert the JSON object into the class properties
            private void assignJSON(JObject values)
            {
                // Missing ints read as -1 and missing strings as empty; site_hidden and
                // auto_email_enabled use the bool reader, so only a value whose text is "1" (the
                // number 1 or the string "1") gives true.
                this.id = getJSONObjectInt(values, "Site", "id");
                this.external_ref = getJSONObjectString(values, "Site", "external_ref");
                this.name = getJSONObjectString(values, "Site", "name");
                this.address_1 = getJSONObjectString(values, "Site", "address_1");
                this.address_2 = getJSONObjectString(values, "Site", "address_2");
                this.city = getJSONObjectString(values, "Site", "city");
                this.county = getJSONObjectString(values, "Site", "county");
                this.postcode = getJSONObjectString(values, "Site", "postcode");
                this.country = getJSONObjectString(values, "Site", "country");
                this.telephone = getJSONObjectString(values, "Site", "telephone");
                this.what_three_words = getJSONObjectString(values, "Site", "what_three_words");
                this.fax = getJSONObjectString(values, "Site", "fax");
                this.email = getJSONObjectString(values, "Site", "email");
                this.notes = getJSONObjectString(values, "Site", "notes");
                this.site_hidden = getJSONObjectBool(values, "Site", "site_hidden");
                this.site_notes = getJSONObjectString(values, "Site", "site_notes");
                this.site_ref = getJSONObjectString(values, "Site", "site_ref");
                this.hazards = getJSONObjectString(values, "Site", "hazards");
                this.auto_email_enabled = getJSONObjectBool(values, "Site", "auto_email_enabled");
                this.auto_email_addresses = getJSONObjectString(values, "Site", "auto_email_addresses");
                this.status = getJSONObjectInt(values, "Site", "status");
            }

            ///
            /// <summary>
            /// Deletes a site
            /// If the site does not exist, then return False
            /// If the entity is deleted, then return True
            /// </summary>
            ///
            /// <returns>True: entity deleted, False: not deleted (probably because it does not exist</returns>
            /// 
            public bool Delete()
            {
                string url = getAPIPath() + "/site/" + this.id.ToString();
                string response = CalneVik.DeleteRequest(url, "");
                try
                {
                    JObject result = JObject.Parse(response);
                    // As with Customer.Delete(), an "Error" response or unparseable JSON returns
                    // false.
                    if (result["Error"] != null) return false;
                    if (result["Success"] != null)
                    {
                        if (this.id == 0) this.id = Convert.ToInt32((string)result["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Saves a site
            /// If the site does not exist, then create a new one
            /// If the entity is saved successfully, then return the new ID via the return value
            /// </summary>
            /// <returns>Success or Error response</returns>
            /// <exception cref="Exception">Unhandled exceptions</exception>
            public int Save()
            {
                // The id picks create or update: id 0 posts to APIPath + "/sites", id 15 to
                // APIPath + "/site/15".
                string url = getAPIPath() + (this.id == 0 ? "/sites" : "/site/" + (this.id.ToString()));
                string response = CalneVik.PostRequest(url, this.asJSON());
                try
                {
                    JObject result = JObject.Parse(response);
                    if (result["Success"] != null)
                    {
                        // As in Customer.Save(), only a create takes the id from the reply; an
                        // "Error" key below still throws even after a Success.
                        if (this.id == 0) this.id = Convert.ToInt32((string)result["id"]);
                    }

                    if (result["Error"] != null)
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(result));
                    }
                }
                catch (Exception e) { throw e; }
                return this.id;
            }

        }




        // ================================================



        private static string getPersonnelRoutes(int personnelDetailID)
        {
            // Returns the raw JSON text for the caller to parse; only the exact not-found reply is
            // turned into an exception, and every other reply passes through unchanged.
            string url = getAPIPath() + "/personneldetail/" + personnelDetailID.ToString() + "/routes";
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Personnel Detail ID:" + personnelDetailID.ToString() + " Not Found");

            return response;
        }


        private static string getPersonnelOnRoute(int routeID)
        {
            // The route ID alone forms the path, so this lists personnel by route rather than
            // routes by person as getPersonnelRoutes does.
            string url = getAPIPath() + "/personneldetails/route/" + routeID.ToString();
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Route ID:" + routeID.ToString() + " Not Found");

            return response;
        }

        private static string getEquipmentOnRoute(int routeID)
        {
            // Same pattern for equipment; the not-found message is identical to
            // getPersonnelOnRoute's, so the text alone does not show which list was missing.
            string url = getAPIPath() + "/equipments/route/" + routeID.ToString();
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Route ID:" + routeID.ToString() + " Not Found");

            return response;
        }






        private static string getProduct(int productID)
        {
            // Builds the product URL from the numeric ID; the reply is returned as raw JSON.
            string url = getAPIPath() + "/product/" + productID.ToString();
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Product ID:" + productID.ToString() + " Not Found");

            return response;
        }

        private static string getProduct(string external_ref)
        {
            // The path ends in a fixed "X" and the reference is not put into the URL here; it is
            // handed to GetRequest as a separate argument.
            string url = getAPIPath() + "/product/extref/X";
            string response = GetRequest(url, external_ref);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Product Ext Ref:" + external_ref + " Not Found");

            return response;
        }




        private static string getPrompts(string module, string name)
        {
            // Module and name are joined into the path as given, with no encoding in this method.
            string url = getAPIPath() + "/prompts/" + module + "/" + name;
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Prompts for Module:" + module + " Name:" + name + " Not Found");

            return response;
        }

        private static string getPromptType(string module, string name)
        {
            // Uses the same not-found message as getPrompts, so the text does not tell which of
            // the two calls failed.
            string url = getAPIPath() + "/prompttype/" + module + "/" + name;
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Prompts for Module:" + module + " Name:" + name + " Not Found");

            return response;
        }




        // =============================

        public static List<Prompt> getPromptOptions(string module, string name)
        {
            Prompt prompt;
            List<Prompt> theList = new List<Prompt>();

            // A not-found reply from getPrompts propagates as RallatiaObjectNotFoundException; any
            // other reply must be a JSON array or the parse throws.
            string result = getPrompts(module, name);
            JArray prompts = JArray.Parse(result);
            
            // Builds one Prompt per array element in reply order; order is copied and not used to
            // sort. Missing id or order give -1, missing value or external_ref give an empty
            // string, and an empty array gives an empty list.
            for (int i = 0, n = prompts.Count; i < n; i++)
            {
                JObject onePrompt = (JObject)prompts[i];
                int id = getJSONObjectInt(onePrompt, "PromptOption", "id");
                int order = getJSONObjectInt(onePrompt, "PromptOption", "order");
                string value = getJSONObjectString(onePrompt, "PromptOption", "value");
                string ext_ref = getJSONObjectString(onePrompt, "PromptOption", "external_ref");
               
                prompt = new Prompt();
                prompt.id = id;
                prompt.value = value;
                prompt.external_ref = ext_ref;
                prompt.order = order;

                theList.Add(prompt);
            }

            return theList;
        }


        private static string getStore(int storeID)
        {
            // Returns the store record as raw JSON text.
            string url = getAPIPath() + "/store/" + storeID.ToString();
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Store ID:" + storeID.ToString() + " Not Found");

            return response;
        }

        private static string getStoreLevels(int storeID)
        {
            // Returns the product levels of the whole store in one reply, where
            // getStoreProductLevel fetches a single product's level.
            string url = getAPIPath() + "/store/" + storeID.ToString() + "/products";
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Store ID:" + storeID.ToString() + " Product Levels Not Found");

            return response;
        }

        private static string getStoreProductLevel(int storeID, int productID)
        {
            // Store 3 and product 8 give APIPath + "/store/3/product/8"; the message names both
            // IDs.
            string url = getAPIPath() + "/store/" + storeID.ToString() + "/product/" + productID.ToString();
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Store ID:" + storeID.ToString() + " Product:" + productID.ToString() + " Level Not Found");

            return response;
        }





        private static string getTimesheets(string date)
        {
            // The date string is placed into the path as given, so its format is whatever the API
            // expects; getTimesheetFirstDay passes the literal "first_day" through this same
            // route.
            string url = getAPIPath() + "/timesheets/" + date;
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Timesheets Not Found");

            return response;
        }


        public static Int32 getTimesheetFirstDay()
        {
            Int32 firstDay = 0;
            // Reads a root-level first_day field, hence the empty object name passed to the reader
            // below.
            string result = getTimesheets("first_day");
            JObject rootObj = JObject.Parse(result);
            try
            {
                // A missing field gives -1 from getJSONObjectInt, not 0; 0 comes only when reading
                // throws, for example when first_day holds an object. A reply that is not JSON
                // throws from the parse above, outside this try.
                firstDay = getJSONObjectInt(rootObj, "", "first_day");
            }
            catch (Exception)
            {
                firstDay = 0;
            }

            return firstDay;
        }



        public static List<Timesheet> getTimesheetList(string date)
        {
            List<Timesheet> timesheets = new List<Timesheet>();

            string result = getTimesheets(date);
            // The reply must be a JSON array, and each element must hold "Activities", "Expenses"
            // and "Answers" arrays: a missing key casts to null and the Count read throws.
            JArray arr = JArray.Parse(result);

            for (int i = 0, n = arr.Count; i < n; i++)
            {
                // Each element holds a "Timesheet" object beside its lists; the reads below take
                // the fields from that "Timesheet" object.
                JObject timesheetObj = (JObject)arr[i];

                Timesheet timesheet = new Timesheet();

                // Set while id is still 0, so that reading does not post the exported flag.
                timesheet.exported = (getJSONObjectInt(timesheetObj, "Timesheet", "exported") == 1);
                timesheet.id = getJSONObjectInt(timesheetObj, "Timesheet", "id");
                timesheet.personnel_detail_id = getJSONObjectInt(timesheetObj, "Timesheet", "personnel_detail_id");
                // The timesheet date is date-only (yyyy-MM-dd) while export_date, created and
                // modified carry a time; a value in the wrong format becomes DateTime.MinValue.
                timesheet.date = getJSONObjectDate(timesheetObj, "Timesheet", "date");
                timesheet.complete = (getJSONObjectInt(timesheetObj, "Timesheet", "complete") == 1);
                timesheet.approved = (getJSONObjectInt(timesheetObj, "Timesheet", "approved") == 1);
                timesheet.export_date = getJSONObjectDateTime(timesheetObj, "Timesheet", "export_date");
                timesheet.created = getJSONObjectDateTime(timesheetObj, "Timesheet", "created");
                timesheet.modified = getJSONObjectDateTime(timesheetObj, "Timesheet", "modified");

                timesheet.activities = new List<TimesheetActivity>();
                JArray activities = (JArray)arr[i]["Activities"];
                for (int b = 0; b < activities.Count; b++)
                {

                    TimesheetActivity activity = new TimesheetActivity();
                    JObject activityObj = (JObject)activities[b];

                    activity.id = getJSONObjectInt(activityObj, "TimesheetActivity", "id");
                    activity.timesheet_id = getJSONObjectInt(activityObj, "TimesheetActivity", "timesheet_id");
                    activity.start_datetime = getJSONObjectDateTime(activityObj, "TimesheetActivity", "start_datetime");
                    activity.end_datetime = getJSONObjectDateTime(activityObj, "TimesheetActivity", "end_datetime");
                    activity.day_of_week = getJSONObjectInt(activityObj, "TimesheetActivity", "day_of_week");
                    activity.job_schedule_id = getJSONObjectInt(activityObj, "TimesheetActivity", "job_schedule_id");
                    // The JSON field "type" lands in type_of_activity; activity_type_id is a
                    // separate field.
                    activity.type_of_activity = getJSONObjectInt(activityObj, "TimesheetActivity", "type");
                    activity.activity_type_id = getJSONObjectInt(activityObj, "TimesheetActivity", "activity_type_id");
                    activity.description = getJSONObjectString(activityObj, "TimesheetActivity", "description");
                    activity.notes = getJSONObjectString(activityObj, "TimesheetActivity", "notes");
                    activity.timesheet_rate_id = getJSONObjectInt(activityObj, "TimesheetActivity", "timesheet_rate_id");
                    // minutes_only is read as an int like minutes_spent, so a missing value gives
                    // -1 rather than 0.
                    activity.minutes_only = getJSONObjectInt(activityObj, "TimesheetActivity", "minutes_only");
                    activity.minutes_spent = getJSONObjectInt(activityObj, "TimesheetActivity", "minutes_spent");
                    activity.created = getJSONObjectDateTime(activityObj, "TimesheetActivity", "created");
                    activity.modified = getJSONObjectDateTime(activityObj, "TimesheetActivity", "modified");
                    timesheet.activities.Add(activity);
                }


                timesheet.expenses = new List<TimesheetExpense>();
                JArray expenses = (JArray)arr[i]["Expenses"];
                for (int c = 0; c < expenses.Count; c++)
                {

                    TimesheetExpense expense = new TimesheetExpense();
                    JObject expenseObj = (JObject)expenses[c];
                
                    expense.id = getJSONObjectInt(expenseObj, "TimesheetExpense", "id");
                    expense.timesheet_id = getJSONObjectInt(expenseObj, "TimesheetExpense", "timesheet_id");
                    // Unlike the timesheet's own date, the expense date is read with the
                    // date-and-time format, so a date-only value comes back as DateTime.MinValue.
                    expense.date = getJSONObjectDateTime(expenseObj, "TimesheetExpense", "date");
                    expense.day_of_week = getJSONObjectInt(expenseObj, "TimesheetExpense", "day_of_week");
                    expense.job_schedule_id = getJSONObjectInt(expenseObj, "TimesheetExpense", "job_schedule_id");
                    expense.activity_type_id = getJSONObjectInt(expenseObj, "TimesheetExpense", "activity_type_id");
                    expense.description = getJSONObjectString(expenseObj, "TimesheetExpense", "description");
                    expense.notes = getJSONObjectString(expenseObj, "TimesheetExpense", "notes");
                    expense.supplier = getJSONObjectString(expenseObj, "TimesheetExpense", "supplier");
                    // The amount is read as a decimal, so 12.50 stays 12.50.
                    expense.amount = (double)getJSONObjectDec(expenseObj, "TimesheetExpense", "amount");
                    expense.photo = getJSONObjectString(expenseObj, "TimesheetExpense", "photo");
                    expense.created = getJSONObjectDateTime(expenseObj, "TimesheetExpense", "created");
                    expense.modified = getJSONObjectDateTime(expenseObj, "TimesheetExpense", "modified");
                    timesheet.expenses.Add(expense);
                }

                timesheet.answers = new List<TimesheetAnswer>();
                JArray answers = (JArray)arr[i]["Answers"];
                for (int c = 0; c < answers.Count; c++)
                {
                    JObject answerObj = (JObject)answers[c];
                    // Each answer element is passed whole to TimesheetAnswer, which does its own
                    // reading of the fields.
                    TimesheetAnswer answer = new TimesheetAnswer(answerObj);
                    timesheet.answers.Add(answer);
                }
                    
                
                

                timesheets.Add(timesheet);
            }

            return timesheets;
        }




        private static string getTimesheetPDF(int timesheetID)
        {
            string url = getAPIPath() + "/timesheet/" + timesheetID.ToString() + "/pdf";
            // Returns the reply text as it comes from GetRequest; this method does no decoding of
            // the PDF content.
            string response = GetRequest(url);
            if (response == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Timesheet ID:" + timesheetID.ToString() + " Not Found");

            return response;
        }








        /// 
        /// <summary>
        /// Extracts and parses decimal value
        /// </summary>
        /// 
        /// <param name="values">JSON object</param>
        /// <param name="objectName">Object type, or empty string if at root</param>
        /// <param name="fieldname">Name of the field to retrieve</param>
        /// 
        /// <returns>Value of the field, or 0 if not found</returns>
        public static decimal getJSONObjectDec(JObject values, string objectName, string fieldname)
        {
            // Falls back to 0, unlike the int reader's -1, so a missing amount reads as zero. For
            // example, "12.5" or 12.5 gives 12.5m, while "abc" makes the cast throw and gives 0.
            decimal result = 0;
            if (objectName == string.Empty)
            {
                // Converting to string first tests presence: a missing field or a JSON null gives
                // null and skips the read, leaving the fallback.
                if ((string)values[fieldname] != null)
                {
                    try
                    {
                        result = (decimal)values[fieldname];
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                }
            }
            else
            {
                if ((string)values[objectName][fieldname] != null)
                {
                    try
                    {
                        result = (decimal)values[objectName][fieldname];
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                }
            }

            return result;
        }

        /// 
        /// <summary>
        /// Extracts and parses integer value
        /// </summary>
        /// 
        /// <param name="values">JSON object</param>
        /// <param name="objectName">Object type, or empty string if at root</param>
        /// <param name="fieldname">Name of the field to retrieve</param>
        /// 
        /// <returns>Value of the field, or -1 if not found</returns>
        public static int getJSONObjectInt(JObject values, string objectName, string fieldname)
        {
            // Falls back to -1 for a missing field, a JSON null or text that cannot convert: 42 or
            // "42" gives 42, "abc" gives -1.
            int result = -1;
            if (objectName == string.Empty)
            {
                if ((string)values[fieldname] != null)
                {
                    try
                    {
                        result = (int)values[fieldname];
                    }
                    catch (Exception)
                    {
                        result = -1;
                    }
                }
            }
            else
            {
                // values[objectName] must exist: its field is read before any try, so a missing
                // outer object throws rather than returning -1. The same holds in the other
                // readers.
                if ((string)values[objectName][fieldname] != null)
                {
                    try
                    {
                        result = (int)values[objectName][fieldname];
                    }
                    catch (Exception)
                    {
                        result = -1;
                    }
                }
            }

            return result;
        }

        /// 
        /// <summary>
        /// Extracts string value
        /// </summary>
        /// 
        /// <param name="values">JSON object</param>
        /// <param name="objectName">Object type, or empty string if at root</param>
        /// <param name="fieldname">Name of the field to retrieve</param>
        /// 
        /// <returns>Value of the field, or empty string if not found</returns>
        public static string getJSONObjectString(JObject values, string objectName, string fieldname)
        {
            // A number comes back as its text, so 42 gives "42"; a missing field or a JSON null
            // gives an empty string, never null.
            string result = string.Empty;
            if (objectName == string.Empty)
            {
                if ((string)values[fieldname] != null)
                {
                    try
                    {
                        result = (string)values[fieldname];
                    }
                    catch (Exception)
                    {
                        result = string.Empty;
                    }
                }
            }
            else
            {
                if ((string)values[objectName][fieldname] != null)
                {
                    try
                    {
                        result = (string)values[objectName][fieldname];
                    }
                    catch (Exception)
                    {
                        result = string.Empty;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Extracts boolean value ("1" is true)
        /// </summary>
        /// 
        /// <param name="values">JSON object</param>
        /// <param name="objectName">Object type, or empty string if at root</param>
        /// <param name="fieldname">Name of the field to retrieve</param>
        /// 
        /// <returns>Value of the field, or false if not found</returns>
        public static bool getJSONObjectBool(JObject values, string objectName, string fieldname)
        {
            // Reads the field as text and compares it with "1" exactly: the number 1 or the string
            // "1" gives true, while "0", "true", "yes" or a missing field give false.
            string result = string.Empty;
            if (objectName == string.Empty)
            {
                if ((string)values[fieldname] != null)
                {
                    try
                    {
                        result = (string)values[fieldname];
                    }
                    catch (Exception)
                    {
                        result = string.Empty;
                    }
                }
            }
            else
            {
                if ((string)values[objectName][fieldname] != null)
                {
                    try
                    {
                        result = (string)values[objectName][fieldname];
                    }
                    catch (Exception)
                    {
                        result = string.Empty;
                    }
                }
            }

            return (result != null && result.Equals("1"));
        }

        public static DateTime getJSONObjectDateTime(JObject values, string objectName, string fieldname)
        {
            // Needs exactly yyyy-MM-dd HH:mm:ss with a 24-hour clock, read with the invariant
            // culture so the machine's settings do not matter; an empty string from a missing
            // field, a T separator or fractional seconds all fail ParseExact and give
            // DateTime.MinValue.
            string value=getJSONObjectString(values, objectName, fieldname);
            DateTime returnValue = DateTime.MinValue;

            try
            {
                returnValue = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                returnValue = DateTime.MinValue;
            }

            return returnValue;
        }

        public static DateTime getJSONObjectDate(JObject values, string objectName, string fieldname)
        {
            // Date-only form; a value that also carries a time fails ParseExact and gives
            // DateTime.MinValue, as does a missing field.
            string value = getJSONObjectString(values, objectName, fieldname);
            DateTime returnValue = DateTime.MinValue;

            try
            {
                returnValue = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                returnValue = DateTime.MinValue;
            }

            return returnValue;
        }


        /// <summary>
        /// Uses a string search to search for various common components of
        /// contact names to form more accurate entries within the Workforce it may fail if:
        /// incorrect order is entered eg Smith Mr. Fred will put firstname as Mr. then Fred then Smith as lastname
        /// </summary>
        /// <param name="name"></param>
        /// <param name="salutation"></param>
        /// <param name="first_name"></param>
        /// <param name="last_name"></param>
        public static void setSalutationFirstLastNames(string name, out string salutation, out string first_name, out string last_name)
        {
            // Matched case-sensitively and only against the first word, so "mr", or a title in any
            // later position, is not recognised as a salutation.
            string[] salutations = { "Mr", "Mr.", "Mrs", "Mrs.", "Miss", "Dr", "Dr.", "Ms",
                "Ms.", "Prof", "Prof.", "Rev", "Rev.", "Revd", "Revd.", "Lady", "Sir", "Capt",
                "Capt.", "Major", "Lt.-Col.", "Lt-Col.", "Lt-Col", "Col", "Col.", "Cmdr",
                "Cmdr.", "Brgdr", "Brgdr.", "Judge", "Lord", "Viscount", "Dame", "Maj.-Gen.", "Maj-Gen.", "Maj-Gen", "Gen", "Gen." };

            // A part the name does not supply keeps these values: salutation empty, first and last
            // name "Not Specified".
            salutation = string.Empty; first_name = "Not Specified"; last_name = "Not Specified";

            RegexOptions options = RegexOptions.None;
            // Collapses runs of two or more spaces to one so that Split(' ') yields no empty
            // middle words; tabs and a single leading space are kept, so " Fred" splits into an
            // empty first word that becomes first_name. A null name throws from Replace.
            Regex regex = new Regex("[ ]{2,}", options);
            name = regex.Replace(name, " ");

            string[] nameSplit = name.Split(' ');

            if (nameSplit.Length == 1)
            {
                // A one-word name fills only last_name, even when that word is a salutation such
                // as "Mr".
                last_name = nameSplit[0];
            }
            else
            {
                // Traced examples: "Mr Fred Smith" gives Mr / Fred / Smith; "Mr Smith" gives Mr /
                // Not Specified / Smith; "Fred John Smith" gives an empty salutation, first name
                // Fred and last name Smith, with the middle word dropped.
                if (salutations.Contains(nameSplit[0]))
                {
                    salutation = nameSplit[0];
                    if (nameSplit.Length > 2)
                    {
                        first_name = nameSplit[1];
                    }
                }
                else
                {
                    if (nameSplit.Length > 1)
                    {
                        first_name = nameSplit[0];
                    }
                }

                // The last word is always the last name, so any words between the first name and
                // the last are discarded.
                last_name = nameSplit.Last();
            }
        }


    }
}
