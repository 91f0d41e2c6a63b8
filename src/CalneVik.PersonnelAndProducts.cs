/*
 * Maps personnel, product, product category, prompt, route and store records to a remote JSON API
 * using Newtonsoft JObject. Objects are filled from JSON by private assignJSON overloads, which
 * read fields grouped under a section name such as "Product" or "Store". They are written back
 * through asJSON and posted by Save or action methods. Most posting methods build a URL under
 * getAPIPath, send a body with CalneVik.PostRequest and parse the reply. A "Success" key means
 * success and, on a create, supplies the new id; an "Error" key becomes a
 * ValidationFailureException. An id of 0 marks a record not yet created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Web;
using Newtonsoft.Json.Linq;

namespace MiroVio
{
    public partial class CalneVik
    {

        public partial class PersonnelDetail
        {
            /// <summary>
            /// Posts to the collection path "/personneldetails" when id is 0 (a create), otherwise
            /// to "/personneldetail/{id}" (an update), with the body from asJSON. After a
            /// successful create the returned id is stored, so a second Save of the same object
            /// becomes an update. If the reply has both keys, the id is recorded before the Error
            /// check throws. If it has neither, the current id is returned unchanged, which is 0
            /// for a failed create. Any exception, including a JSON parse failure, is rethrown to
            /// the caller.
            /// </summary>
            public int Save()
            {
                string url = getAPIPath() + (id == 0 ? "/personneldetails" : "/personneldetail/" + id);
                string result = CalneVik.PostRequest(url, asJSON());
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        // The token is cast to string and then converted, so "42" and 42 both give
                        // 42. A missing "id" gives a null string, which Convert.ToInt32 turns into
                        // 0.
                        if (id == 0) id = Convert.ToInt32((String)jresult["id"]);
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return id;
            }
            /// <summary>
            /// Posts the body from routesasJSON to the routes sub-path of an existing record.
            /// Returns -1 without any request when id is 0, so a record must be saved before its
            /// routes. Past that guard the result is the unchanged id, both on success and when the
            /// reply has neither key. An "Error" reply throws.
            /// </summary>
            public int SaveRoutes()
            {
                if (id == 0) return -1;

                string url = getAPIPath() + "/personneldetail/" + id + "/routes";
                string result = CalneVik.PostRequest(url, routesasJSON());
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)jresult["id"]);
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return id;
            }

            /// <summary>
            /// Returns false without a request when id is 0. The flag is sent as the string "yes"
            /// or "no", not a JSON boolean. The method returns true only when the reply has
            /// "Success", throws on "Error", and returns false when neither key is present.
            /// </summary>
            public bool SetLocator(bool locator_enabled)
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/location";
                // The body is built by concatenation, which is fine here because the only inserted
                // values are the literals "yes" and "no".
                string result = CalneVik.PostRequest(url, "{\"location_enabled\":\"" + (locator_enabled ? "yes" : "no") + "\"}");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }
            /// <summary>
            /// Posts to the same "/location" path as SetLocator; the two calls differ only by the
            /// key in the posted body. The return rules are the same: false for id 0 or an
            /// unrecognised reply, true on "Success", an exception on "Error".
            /// </summary>
            public bool PokeLocator()
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/location";
                string result = CalneVik.PostRequest(url, "{\"location_poke\":\"yes\"}");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }

            /// <summary>
            /// Shares the "/lone_worker" path with ResetLoneworkerTimer and TempDisableLoneworker,
            /// which differ only in the body key. This one sends lone_worker_enabled as "yes" or
            /// "no". Returns false without a request for an unsaved record.
            /// </summary>
            public bool SetLoneworker(bool lone_worker_enabled)
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/lone_worker";
                string result = CalneVik.PostRequest(url, "{\"lone_worker_enabled\":\"" + (lone_worker_enabled ? "yes" : "no") + "\"}");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }
            /// <summary>
            /// Sends lone_worker_resettimer with the fixed value "yes" to the shared lone-worker
            /// path. True on "Success", throws on "Error", false when id is 0 or the reply has
            /// neither key.
            /// </summary>
            public bool ResetLoneworkerTimer()
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/lone_worker";
                string result = CalneVik.PostRequest(url, "{\"lone_worker_resettimer\":\"yes\"}");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }

            /// <summary>
            /// Posts the new password wrapped under a "PersonnelDetail" section to the
            /// reset_password sub-path. A null password is sent as an empty string, not as JSON
            /// null. Returns false for an unsaved record. The result rules match the other actions:
            /// true on "Success", an exception on "Error", otherwise false.
            /// </summary>
            public bool ResetPassword(string password)
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/reset_password";
                // The body is built with JObject rather than by concatenation, so arbitrary text
                // is JSON-escaped. For example, the password ab"c is serialised as "ab\"c" and the
                // body stays valid JSON.
                JObject body = new JObject(
                    new JProperty("PersonnelDetail",
                        new JObject(
                            new JProperty("password", password ?? "")
                    )));
                string result = CalneVik.PostRequest(url, body.ToString());
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }

            /// <summary>
            /// Sends lone_worker_tempdisablelw with "yes" to the shared lone-worker path. It has
            /// the same guard and result handling as ResetLoneworkerTimer.
            /// </summary>
            public bool TempDisableLoneworker()
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/lone_worker";
                string result = CalneVik.PostRequest(url, "{\"lone_worker_tempdisablelw\":\"yes\"}");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }


            /// <summary>
            /// The action is chosen by the URL; the body is the plain text "cancelvisits", not
            /// JSON. This overload has no job type in the path; the int overload narrows it.
            /// Returns false for id 0, true on "Success", and throws on "Error".
            /// </summary>
            public bool CancelVisits()
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/cancelvisits";
                string result = CalneVik.PostRequest(url, "cancelvisits");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }
            /// <summary>
            /// Appends the job type as an extra path segment. For example, id 12 and job_type_id 3
            /// give ".../personneldetail/12/cancelvisits/3". The job type value is not checked
            /// before being put in the URL.
            /// </summary>
            public bool CancelVisits(int job_type_id)
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/cancelvisits/" + job_type_id;
                string result = CalneVik.PostRequest(url, "cancelvisits");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }

            /// <summary>
            /// Posts the plain text "deletevisits" to the deletevisits path for one job type. For
            /// example, id 12 and job type 3 give ".../personneldetail/12/deletevisits/3". The
            /// guard and result handling match CancelVisits.
            /// </summary>
            public bool DeleteVisits(int job_type_id)
            {
                if (id == 0) return false;

                string url = getAPIPath() + "/personneldetail/" + id + "/deletevisits/" + job_type_id;
                string result = CalneVik.PostRequest(url, "deletevisits");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }

            /// <summary>
            /// Unlike the other actions, there is no id check, so with id 0 a request still goes to
            /// ".../personneldetail/0/toggle_mobile_user". The body is the bare text "1" or "0". An
            /// "Error" reply raises a plain Exception carrying the raw Error token text, not a
            /// ValidationFailureException. A handler that catches only the latter will not see it.
            /// </summary>
            public bool ToggleMobileUser(bool enabled)
            {
                String url = getAPIPath() + "/personneldetail/" + id + "/toggle_mobile_user";
                String result = CalneVik.PostRequest(url, (enabled) ? "1" : "0");
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    else if (jresult["Error"] != null)
                    {
                        throw new Exception("Error toggling mobile user flag! Message from API: " + jresult["Error"]);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }


        }
        /// <summary>
        /// Plain data holder with no behaviour. The coordinates are kept as strings, so any numeric
        /// conversion is left to whoever reads them.
        /// </summary>
        public class PersonnelLocation
        {
            public int id { get; set; }
            public int personnel_id { get; set; }
            public string latitude { get; set; }
            public string longitude { get; set; }
            public int accuracy { get; set; }
            public DateTime timestamp { get; set; }
            public bool gps_loc_enabled { get; set; }
            public bool net_loc_enabled { get; set; }
            public bool mock_loc_enabled { get; set; }
        }
        /// <summary>
        /// Plain data holder; lone_status is free text, and no values are enforced here.
        /// </summary>
        public class PersonnelLoneWorker
        {
            public int id { get; set; }
            public int personnel_id { get; set; }
            public string lone_status { get; set; }
            public DateTime lone_timestamp { get; set; }
        }
        /// <summary>
        /// Client-side copy of a product record, loaded by id, by external reference or from a
        /// parsed object, and written back by Save. The codes list holds the main code and any
        /// extra codes. Only the extra codes are sent by asJSON.
        /// </summary>
        public class Product
        {
            public int id { get; set; }
            public int product_category_id { get; set; }
            public string product_name { get; set; }
            public string product_code { get; set; }
            public string consumerable { get; set; }
            public bool is_tracked_part { get; set; }
            public DateTime date_created { get; set; }
            /// <summary>
            /// Private, so only the constructors and assignJSON set it. asJSON sends back whatever
            /// value was loaded.
            /// </summary>
            private int status { get; set; }
            public string external_ref { get; set; }
            public List<ProductCode> codes { get; set; }
            /// <summary>
            /// Fills in empty strings and an empty code list, with id 0, so Save will create the
            /// record. Validate rejects the blank name and code until both are set.
            /// product_category_id stays 0, which passes Validate's check for negative values.
            /// </summary>
            public Product()
            {
                status = 0;
                product_code = "";
                product_name = "";
                external_ref = "";
                is_tracked_part = false;
                codes = new List<ProductCode>();
            }
            /// <summary>
            /// The lookup runs outside the try block, so any failure in getProduct, including a
            /// not-found result, reaches the caller. This differs from the string overload, which
            /// turns not-found into a blank product.
            /// </summary>
            public Product(int productID)
            {
                string p = getProduct(productID);
                try
                {
                    assignJSON(p);
                }
                catch (Exception e)
                {
                    throw e;
                }

            }
            /// <summary>
            /// Looks the product up by external reference. If the lookup raises
            /// RallatiaObjectNotFoundException, the object is left mostly at its default values (id
            /// 0) with this reference rather than failing, so a later Save creates it.
            /// </summary>
            public Product(string external_ref)
            {
                try
                {
                    string p = getProduct(external_ref);
                    assignJSON(p);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    // Only the reference, status and an empty code list are set. id stays 0, so a
                    // later Save posts to "/products".
                    status = 0;
                    this.external_ref = external_ref;
                    codes = new List<ProductCode>();
                }
                catch (Exception e)
                {
                    throw e;
                }

            }
            /// <summary>
            /// Fills the product from an object that is already parsed. A
            /// RallatiaObjectNotFoundException is swallowed, leaving status 0 and any fields
            /// already assigned. Any other exception is rethrown.
            /// </summary>
            public Product(JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    status = 0;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            /// <summary>
            /// Parses the text and then delegates, so malformed JSON throws from JObject.Parse
            /// before any field is assigned.
            /// </summary>
            private void assignJSON(String JSON)
            {
                JObject values = JObject.Parse(JSON);
                assignJSON(values);
            }
            /// <summary>
            /// Reads scalar fields from the "Product" section. Codes come from the top-level
            /// "ProductCode" array. When that array is absent, the single "MainProductCode" object
            /// is used instead, so such a reply yields at most one code. For example,
            /// {"Product":{...},"ProductCode":[{"id":5,"main_code":1,"product_code":"A"},{"id":6,"main_code":0,"product_code":"B"}]}
            /// gives two codes, A (main) and B (extra).
            /// </summary>
            private void assignJSON(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "Product", "id");
                    product_category_id = getJSONObjectInt(values, "Product", "product_category_id");
                    product_name = getJSONObjectString(values, "Product", "product_name");
                    product_code = getJSONObjectString(values, "Product", "product_code");
                    // The JSON key read is "created", but asJSON writes the value as
                    // "date_created", so the names differ between reading and writing.
                    date_created = getJSONObjectDateTime(values, "Product", "created");
                    status = getJSONObjectInt(values, "Product", "status");
                    is_tracked_part = getJSONObjectBool(values, "Product", "is_tracked_part");
                    external_ref = getJSONObjectString(values, "Product", "external_ref");

                    // Replaced with a new list on every assignment, so loading twice does not
                    // accumulate duplicate codes.
                    codes = new List<ProductCode>();
                    // The explicit cast throws InvalidCastException if "ProductCode" is present
                    // but is not an array.
                    JArray jArray = (JArray)values["ProductCode"];
                    if (jArray != null)
                    {
                        int count = jArray.Count;
                        for (int i = 0; i < count; i++)
                        {
                            JObject codeValue = (JObject)jArray[i];
                            ProductCode code = new ProductCode();
                            // The fields sit directly on each element, so the section name passed
                            // is empty.
                            code.id = getJSONObjectInt(codeValue, "", "id");
                            code.main_code = getJSONObjectInt(codeValue, "", "main_code");
                            code.product_code = getJSONObjectString(codeValue, "", "product_code");
                            codes.Add(code);
                        }
                    }
                    else
                    {
                        if (values["MainProductCode"] != null)
                        {
                            JObject codeValue = (JObject)values["MainProductCode"];
                            ProductCode code = new ProductCode();
                            code.id = getJSONObjectInt(codeValue, "", "id");
                            code.main_code = getJSONObjectInt(codeValue, "", "main_code");
                            code.product_code = getJSONObjectString(codeValue, "", "product_code");
                            codes.Add(code);
                        }
                    }

                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Builds the error text by hand as a JSON object that maps field names to message
            /// arrays. The ", " separator is added only when an earlier message exists. For
            /// example, a blank code and a blank name give {"product_code":[...],
            /// "product_name":[...]}. The category check fails only on negative values, so 0
            /// passes. The method returns true or throws, never false.
            /// </summary>
            public bool Validate()
            {
                String jresult = "";
                if (product_code == "") jresult = "\"product_code\": [\r\n    \"Product Code cannot be blank\"\r\n  ]";
                if (product_name == "") jresult += (jresult.Length > 0 ? ", " : "") + "\"product_name\": [\r\n    \"Product Name cannot be blank\"\r\n  ]";
                if (product_category_id < 0) jresult += (jresult.Length > 0 ? ", " : "") + "\"product_category_id\": [\r\n    \"Product Category ID must be set\"\r\n  ]";
                if (jresult != "") throw new ValidationFailureException("{\r\n" + jresult + "\r\n}");
                return true;
            }

            /// <summary>
            /// Validate runs first, so an invalid product throws before any request is sent. The
            /// create-or-update URL choice and the reply handling match PersonnelDetail.Save. A
            /// successful create stores the id returned by the server.
            /// </summary>
            public int Save()
            {
                Validate();
                String url = getAPIPath() + (id == 0 ? "/products" : "/product/" + id);
                String result = CalneVik.PostRequest(url, asJSON());
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)jresult["id"]);
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return id;
            }

            /// <summary>
            /// Serialises the scalar fields under "Product" and then appends the extra codes. Codes
            /// with main_code 0 are sent and the main code is left out. The "ProductCode" key is
            /// added whenever the list is non-empty. For example, codes [main A, extra B] produce
            /// an array holding only B. A product whose only code is the main one sends an empty
            /// array, and a product with no codes sends no key at all.
            /// </summary>
            public String asJSON()
            {
                JObject result = new JObject(
                    new JProperty("Product",
                        new JObject(
                            new JProperty("id", id),
                            new JProperty("product_category_id", product_category_id),
                            new JProperty("product_name", product_name),
                            new JProperty("product_code", product_code),
                            new JProperty("date_created", date_created),
                            new JProperty("status", status),
                            new JProperty("is_tracked_part", is_tracked_part ? 1 : 0),
                            new JProperty("external_ref", external_ref)
                    )));
                JArray codesArray = new JArray();
                foreach (ProductCode code in codes)
                {
                    if (code.main_code == 0)
                    {
                        JObject codeValue = new JObject(
                            new JProperty("id", code.id),
                            new JProperty("product_id", id),
                            new JProperty("main_code", code.main_code),
                            new JProperty("product_code", code.product_code)
                        );
                        codesArray.Add(codeValue);
                    }
                }
                if (codes.Count > 0)
                {
                    result.Add("ProductCode", codesArray);
                }
                return result.ToString();
            }

            /// <summary>
            /// Finds the first code that exactly matches, using case-sensitive string equality. It
            /// refuses an unknown code and refuses the main code (main_code 1), returning false in
            /// both cases. Only the local list changes; the server sees the result only through a
            /// later Save, which sends the remaining extra codes.
            /// </summary>
            public bool removeCode(String product_code)
            {
                ProductCode newProduct = codes.Find(x => x.product_code == product_code);
                if (newProduct == null) return false;
                if (newProduct.main_code == 1) return false;
                codes.Remove(newProduct);
                return true;
            }

            /// <summary>
            /// Returns false if the same code text already exists; the match is exact, so "abc" and
            /// "ABC" count as different. A new entry has id 0 and main_code 0, so asJSON includes
            /// it as an extra code on the next Save.
            /// </summary>
            public bool addCode(String product_code)
            {
                ProductCode newProduct = codes.Find(x => x.product_code == product_code);
                if (newProduct != null) return false;
                newProduct = new ProductCode();
                newProduct.main_code = 0;
                newProduct.product_code = product_code;
                codes.Add(newProduct);
                return true;
            }
        }
        /// <summary>
        /// Fills a category from the "ProductCategory" section of a parsed object. A not-found
        /// exception is swallowed and status set to 0; any other exception is rethrown. There is no
        /// Save or asJSON here.
        /// </summary>
        public class ProductCategory
        {
            public int id { get; set; }
            public string category { get; set; }
            public int status { get; set; }
            public string external_ref { get; set; }
            public ProductCategory(JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    status = 0;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            private void assignJSON(String JSON)
            {
                JObject values = JObject.Parse(JSON);
                assignJSON(values);
            }
            private void assignJSON(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "ProductCategory", "id");
                    category = getJSONObjectString(values, "ProductCategory", "category");
                    status = getJSONObjectInt(values, "ProductCategory", "status");
                    external_ref = getJSONObjectString(values, "ProductCategory", "external_ref");

                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        /// <summary>
        /// main_code 1 marks the product's main code, which removeCode refuses to delete. Entries
        /// with 0 are the extra codes that Product.asJSON sends.
        /// </summary>
        public class ProductCode
        {
            public int id { get; set; }
            public int main_code { get; set; }
            public string product_code { get; set; }
        }
        /// <summary>
        /// A named prompt type within a module, together with its list of options. The constructor
        /// loads both. Save posts the type and the whole option list back in one request.
        /// </summary>
        public class PromptType
        {
            public int id { get; set; }
            public string name { get; set; }
            public string module { get; set; }
            public string description { get; set; }
            public List<Prompt> prompts { get; set; }
            /// <summary>
            /// The name and module are taken from the arguments, not the reply, so Save posts to
            /// the same path used for the lookup. If parsing the reply throws, the exception is
            /// rethrown before getPromptOptions runs, so no object is produced. The options are
            /// fetched only after the type fields are set.
            /// </summary>
            public PromptType(string module, string name)
            {
                string response = getPromptType(module, name);
                try
                {
                    JObject values = JObject.Parse(response);
                    id = getJSONObjectInt(values, "PromptType", "id");
                    this.name = name;
                    this.module = module;
                    description = getJSONObjectString(values, "PromptType", "description");
                }
                catch (Exception e)
                {
                    throw e;
                }
                prompts = getPromptOptions(module, name);
            }

            /// <summary>
            /// Each option is emitted with this type's id as prompt_type_id, so all options are
            /// tied to the current type. Null values and null external references are sent as empty
            /// strings. The options are nested as a "PromptOption" array inside the "PromptType"
            /// section.
            /// </summary>
            public string asJSON()
            {
                JArray promptsArray = new JArray();
                foreach (Prompt prompt in prompts)
                {
                    JObject promptResult = new JObject(
                        new JProperty("prompt_type_id", this.id),
                        new JProperty("external_ref", (prompt.external_ref==null?"":prompt.external_ref)),
                        new JProperty("id", prompt.id),
                        new JProperty("order", prompt.order),
                        new JProperty("value", (prompt.value==null?"":prompt.value))
                        );
                    promptsArray.Add(promptResult);
                }

                JObject promptTypeValue = new JObject(
                    new JProperty("id", id),
                    new JProperty("module", module),
                    new JProperty("name", name),
                    new JProperty("description", description),
                    new JProperty("PromptOption", promptsArray)
                    );


                JObject result = new JObject(
                    new JProperty("PromptType", promptTypeValue)
                    );

                return result.ToString();
            }

            /// <summary>
            /// The path is built from module and name as they are; for example, module "jobs" and
            /// name "status" give ".../prompttype/jobs/status". Returns true on "Success", throws
            /// on "Error", and returns false when the reply has neither key.
            /// </summary>
            public Boolean Save()
            {
                string url = getAPIPath() + "/prompttype/" + module + "/" + name;
                String result = CalneVik.PostRequest(url, asJSON());

                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        return true;
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }

        }
        /// <summary>
        /// One option of a PromptType. Its id, order, value and external reference are sent
        /// unchanged by PromptType.asJSON, apart from nulls being sent as empty strings.
        /// </summary>
        public class Prompt
        {
            public int id { get; set; }
            public string value { get; set; }
            public string external_ref { get; set; }
            public int order { get; set; }
        }
        /// <summary>
        /// Static helpers that turn the reply for a route into typed lists. A null reply gives an
        /// empty list rather than an error. Otherwise the reply must be a JSON array of objects; an
        /// element that is not an object throws InvalidCastException.
        /// </summary>
        public static class Route
        {
            /// <summary>
            /// Builds one PersonnelDetail per array element, in reply order. For example, a reply
            /// of "[{...},{...}]" gives a list of two.
            /// </summary>
            public static List<PersonnelDetail> personnel(int route_id)
            {
                List<PersonnelDetail> personnelList = new List<PersonnelDetail>();
                String result = getPersonnelOnRoute(route_id);
                if (result != null)
                {
                    JArray jArray = JArray.Parse(result);
                    int count = jArray.Count;
                    for (int i = 0; i < count; i++)
                    {
                        JObject personnelValue = (JObject)jArray[i];
                        PersonnelDetail personnel = new PersonnelDetail(personnelValue);
                        personnelList.Add(personnel);
                    }
                }
                return personnelList;
            }

            /// <summary>
            /// Same pattern as personnel, building one Equipment per element from the route's
            /// equipment reply, in reply order.
            /// </summary>
            public static List<Equipment> equipment(int route_id)
            {
                List<Equipment> equipmentList = new List<Equipment>();
                String result = getEquipmentOnRoute(route_id);
                if (result != null)
                {
                    JArray jArray = JArray.Parse(result);
                    int count = jArray.Count;
                    for (int i = 0; i < count; i++)
                    {
                        JObject equipmentValue = (JObject)jArray[i];
                        Equipment equipment = new Equipment(equipmentValue);
                        equipmentList.Add(equipment);
                    }
                }
                return equipmentList;
            }
        }

        public partial class Store
        {
            public int id { get; set; }
            /// <summary>
            /// client_id and status are private, set only by the constructors and assignJSON, and
            /// sent back unchanged by asJSON.
            /// </summary>
            private int client_id { get; set; }
            public int personnel_id { get; set; }
            public string name { get; set; }
            private int status { get; set; }
            public string external_ref { get; set; }
            /// <summary>
            /// Local list of pending movements, added to only through addStockMovement. The
            /// StockMovements property wraps this same list read-only, so callers see later
            /// additions but cannot add or remove items themselves.
            /// </summary>
            private List<StockMovement> stockMovements = new List<StockMovement>();
            public ReadOnlyCollection<StockMovement> StockMovements
            {
                get
                {
                    return new ReadOnlyCollection<StockMovement>(stockMovements);
                }
            }
            /// <summary>
            /// Creates an unsaved store with id 0 under the client id from getClientID.
            /// personnel_id and status are 0. A later Save creates it and runs the
            /// external-reference check.
            /// </summary>
            public Store(string name, String external_ref)
            {
                this.id = 0;
                this.client_id = getClientID();
                this.personnel_id = 0;
                this.name = name;
                this.external_ref = external_ref;
                this.status = 0;
            }
            /// <summary>
            /// The lookup runs outside the try block, so every failure, including not-found, is
            /// passed to the caller. Parse and mapping failures are rethrown.
            /// </summary>
            public Store(int storeID)
            {
                string p = getStore(storeID);
                try
                {
                    assignJSON(p);
                }
                catch (Exception e)
                {
                    throw e;
                }

            }
            /// <summary>
            /// Fills the store from an already parsed object. A not-found exception is swallowed
            /// with status 0; any other exception is rethrown.
            /// </summary>
            public Store(JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    status = 0;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            private void assignJSON(String JSON)
            {
                JObject values = JObject.Parse(JSON);
                assignJSON(values);
            }
            /// <summary>
            /// Reads every field from the "Store" section, including the private client_id and
            /// status. These are the values asJSON will send back.
            /// </summary>
            private void assignJSON(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "Store", "id");
                    client_id = getJSONObjectInt(values, "Store", "client_id");
                    personnel_id = getJSONObjectInt(values, "Store", "personnel_id");
                    name = getJSONObjectString(values, "Store", "name");
                    status = getJSONObjectInt(values, "Store", "status");
                    external_ref = getJSONObjectString(values, "Store", "external_ref");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            /// <summary>
            /// Before a create with a non-empty reference, the method checks whether another store
            /// already uses that reference. If so, it throws a field-shaped validation message
            /// without sending the create. Updates (id not 0) skip this check. The rest matches the
            /// other Save methods: the new id is stored on success, and an "Error" reply throws.
            /// </summary>
            public int Save()
            {
                if (id == 0 && external_ref != "")
                {
                    if ((getStoreID(external_ref) > 0))
                    {
                        throw new ValidationFailureException("{\r\n\"external_ref\": [\r\n    \"External Ref has been used on another store\"\r\n  ]\r\n}");

                    }
                }
                String url = getAPIPath() + (id == 0 ? "/stores" : "/store/" + id);
                String result = CalneVik.PostRequest(url, asJSON());
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)jresult["id"]);
                    }
                    if (jresult["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(jresult));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return id;
            }

            /// <summary>
            /// A create omits id so the server assigns one. An update includes it. The other five
            /// fields are identical in both forms.
            /// </summary>
            public String asJSON()
            {
                if (id == 0)
                {
                    JObject result = new JObject(
                        new JProperty("Store",
                            new JObject(
                                new JProperty("client_id", client_id),
                                new JProperty("personnel_id", personnel_id),
                                new JProperty("name", name),
                                new JProperty("status", status),
                                new JProperty("external_ref", external_ref)
                        )));
                    return result.ToString();
                }
                else
                {
                    JObject result = new JObject(
                    new JProperty("Store",
                        new JObject(
                            new JProperty("id", id),
                            new JProperty("client_id", client_id),
                            new JProperty("personnel_id", personnel_id),
                            new JProperty("name", name),
                            new JProperty("status", status),
                            new JProperty("external_ref", external_ref)
                    )));
                    return result.ToString();
                }
            }
            /// <summary>
            /// Stamps the movement with the store's id at the time it is added. If the store has
            /// not been saved yet, the movement keeps store_id 0, and a later Save does not change
            /// it.
            /// </summary>
            public void addStockMovement(StockMovement movement)
            {
                movement.store_id = this.id;
                stockMovements.Add(movement);
            }
            /// <summary>
            /// Sends a DELETE with no body to "/store/{id}/products". Returns true only if the
            /// reply parses and contains "Success". A parse failure, or a reply without that key,
            /// gives false instead of an exception. DeleteRequest runs outside the try block, so
            /// its own exceptions still propagate. The local stockMovements list is not changed.
            /// </summary>
            public bool clearAllStockMovements()
            {
                string url = getAPIPath() + "/store/" + id + "/products";
                string result = CalneVik.DeleteRequest(url, null);
                try
                {
                    JObject jresult = JObject.Parse(result);
                    if (jresult["Success"] != null) return true;
                }
                catch (Exception)
                {
                    return false;
                }
                return false;
            }


        }
    }
}
