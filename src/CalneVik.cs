/*
 * Wraps a REST API in static calls. Each lookup builds a URL from the shared APIPath and sends it
 * through Request. Request adds a freshly computed "auth" query value: the client id, an MD5 of
 * the API key plus the Unix time, that time, and the padded assembly version. Failed attempts are
 * retried after 5-second pauses. Replies come back as raw JSON text, which callers compare with
 * the errorRecordNotFound or errorRecordsNotFound constants and then throw
 * RallatiaObjectNotFoundException, return -1 or null, or parse with Json.NET into ids or
 * PersonnelLocation and PersonnelLoneWorker lists. Writes POST JSON and turn an "Error" property
 * in the reply into ValidationFailureException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace MiroVio
{
    public partial class CalneVik
    {
        /// <summary>
        /// Builds the text carried by ValidationFailureException from a parsed reply. A "Fields"
        /// object becomes the message as its JSON. Without "Fields", a present "Error" makes the
        /// whole reply's JSON the message. With neither property, the default text below is
        /// returned.
        /// </summary>
        private static string validationMessage(JObject returnValue)
        {
            string validationMessage = "Unknown Validation Error";
            if (returnValue["Fields"] != null)
            {
                try
                {
                    // The explicit JToken-to-JObject cast throws InvalidCastException when
                    // "Fields" is an array or a plain value; the empty catch absorbs that and the
                    // default text is kept.
                    JObject fields = (JObject)returnValue["Fields"];
                    validationMessage = fields.ToString();
                }
                catch (Exception)
                {
                }
            }
            else
                if (returnValue["Error"] != null)
            {
                // we have a generic error
                validationMessage = returnValue.ToString();
            }
            return validationMessage;
        }

        /// <summary>
        /// Hashes the ASCII bytes of input with MD5 and returns the digest as lowercase hex.
        /// Encoding.ASCII replaces every non-ASCII character with '?', so inputs that differ only
        /// in such characters hash alike. getAuth uses this to sign the API key joined with the
        /// timestamp.
        /// </summary>
        private static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" pads each byte to two digits, so 0x0A becomes "0a" and the 16-byte digest
                // always gives exactly 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes every UTF-16 surrogate code unit (Unicode category Cs). Both halves of a pair
        /// match, so each character above U+FFFF, which covers most emoji, disappears whole.
        /// Symbols inside the Basic Multilingual Plane are left as they are.
        /// </summary>
        private static string removeEmoji(string text)
        {
            return Regex.Replace(text, @"\p{Cs}", "");
        }


        // call to get Client ID
        private static int getClientID()
        {
            // Shared static client id; getAuth sends it as client_id on every request.
            return APIClientID;
        }
 
        // call to get API Key
        private static string getAPIKey()
        {
            // The key itself never goes over the wire here: getAuth sends only the MD5 of the key
            // joined with the timestamp.
            return APIKey;
        }
        
        
        // call to get API Path
        private static string getAPIPath()
        {
            // Base URL for every endpoint below. Each endpoint is appended with a leading "/", so
            // a trailing slash here would give "//" in the URLs.
            return APIPath;
        }
        
        // generic methods
        private static string getVersion()
        {
            // Splits the executing assembly's version into its major, minor, build and revision
            // parts.
            string[] versions = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');
            return versions[0] + "." + versions[1] + "." + (versions[2].Length == 1 ? "0" : "") + versions[2] + "." + (versions[3].Length == 1 ? "0" : "") + versions[3];
        }
        /// <summary>
        /// Builds the JSON credential that Request stores in the "auth" query parameter.
        /// Convert.ToInt32 rounds the seconds since 1970 to the nearest whole second rather than
        /// truncating, and that same rounded value is both hashed and sent.
        /// </summary>
        private static string getAuth()
        {
            //set the Timestamp unix format
            string timestamp = Convert.ToInt32((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            string client_id = getClientID().ToString();
            string APIKey = getAPIKey();
            // Key and timestamp are joined with no separator: key "abc" at timestamp 1000 hashes
            // the string "abc1000".
            string auth = CalculateMD5Hash(APIKey + timestamp);
            // The JSON below is built by concatenation without escaping. This works because every
            // value is made only of digits, a minus sign, lowercase hex or dots, none of which
            // need escaping in a JSON string.
            string ver = getVersion();

            // construct json auth string
            string auth_json_string = "{\"client_id\":\"" + client_id + "\",\"auth\":\"" + auth + "\",\"timestamp\":\"" + timestamp + "\",\"ver\":\"" + ver + "\"}";

            // return auth json to callers
            return auth_json_string;
        }

        // methods for handling GET requests
        private static string GetRequest(string strUrl, string external_ref)
        {
            // Overload for extref lookups. The external reference is not put in the path; Request
            // adds it as the "extref" query parameter, encoded along with the rest of the query.
            // It uses the shared APIRetries count.
            return Request("GET", strUrl, null, APIRetries, external_ref);
        }
        /// <summary>
        /// Plain GET with no body, the default retry count and no extref.
        /// </summary>
        private static string GetRequest(string strUrl)
        {
            return Request("GET", strUrl, null);
        }


        // methods for handling POST requests
        private static string PostRequest(string strUrl, string JSON)
        {
            // The JSON text becomes the request body, which Request writes before it asks for the
            // response.
            return Request("POST", strUrl, JSON);

        }
        
        // methods for handling Delete requests
        private static string DeleteRequest(string strUrl, string JSON)
        {
            // DELETE sends a JSON body too whenever JSON is non-null.
            return Request("DELETE", strUrl, JSON);
        }


        // main method for handling web requests
        private static string Request(string method, string strUrl, string JSON)
        {
            // Every call without an explicit retry count goes through here with the static
            // APIRetries and no extref.
            return Request(method, strUrl, JSON, APIRetries, null);
        }
        // main method for handling web requests
        private static string Request(string method, string strUrl, string JSON, int retries, string external_ref)
        {

            // add the auth with the strUrl
            UriBuilder uriBuilder = new UriBuilder(strUrl);
            // get URI query
            System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString(uriBuilder.Query);

            // get auth into query
            query["auth"] = getAuth();

            // add external ref if it exists in the parameters
            if (external_ref != null)
                query["extref"] = external_ref;


            // add query into the uri
            uriBuilder.Query = query.ToString();

            // convert next uri back to a string
            strUrl = uriBuilder.ToString();

            // construct web request object
            HttpWebRequest request = null;
            // By this point the URL is final. Auth and the optional extref have been merged into
            // its existing query: an existing "auth" key is overwritten and other keys are kept
            // and re-encoded. So every retry within one call sends the same timestamp and hash.
            StreamWriter requestWriter;

            // The loop exits only through break after a full read or through the rethrow, so the
            // method either returns a body or throws.
            string strResponseValue = string.Empty;
            // Retry loop. Each pass builds a new HttpWebRequest because a request that has been
            // sent cannot be sent again. Any exception counts as a failed attempt, including
            // timeouts, name resolution errors and WebException for an HTTP error status. With
            // retries = 3, failures leave 2 then 1 with a 5-second sleep after each, and the third
            // failure reaches 0 and rethrows.
            while (true)
            {
                // make retries

                try
                {
                    // retrieve web response
                    request = (HttpWebRequest)WebRequest.Create(strUrl);
                    // The verb comes from the caller; this file passes "GET", "POST" or "DELETE".
                    request.Method = method;
                    // Set on every verb, including GETs that carry no body.
                    request.ContentType = "application/json";
                    // Twenty seconds, applied separately to GetRequestStream and GetResponse. A
                    // timeout throws and is handled like any other failed attempt.
                    request.Timeout = 20000;

                        // The body has to be written and its stream closed before GetResponse;
                        // disposing the writer closes it. StreamWriter's default encoding is UTF-8
                        // without a byte-order mark.
                        if (JSON != null)
                        {
                            using (requestWriter = new StreamWriter(request.GetRequestStream()))
                            {
                                requestWriter.Write(JSON);
                            }
                        }


                    // GetResponse throws WebException for 4xx and 5xx statuses. So only bodies of
                    // successful responses reach the callers' not-found string comparisons, and
                    // error statuses take the retry path.
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {

                        //Proceed to get response
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            // The body is decoded as UTF-8 whatever charset the response declares.
                            using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
                            {
                                // read web stream into string
                                strResponseValue = reader.ReadToEnd();

                                // close reader
                                reader.Close();
                            }

                            // close responsestream
                            responseStream.Close();

                        }
                    }
                }
                catch (Exception ex)
                {
                    // The decrement happens before the test, so retries is the total number of
                    // attempts, not the number of extra tries after the first.
                    if ((retries = retries - 1) == 0)
                        throw ex; 
                    // Fixed pause with no backoff; it blocks the calling thread.
                    System.Threading.Thread.Sleep(5000); // waits for 5 sec.
                    // Returns to the top to rebuild the request for the next attempt.
                    continue;
                }
                // Reached only after the body has been read in full, so the loop ends at the first
                // success.
                break;
            }
            // Raw reply text; callers either parse it or compare it with the not-found constants.
            return strResponseValue;
        }


        // Request Helper Functions
        private static int getextRefID(string type, string extRef)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/" + type.ToLower() + "/extref?extref=" + HttpUtility.UrlEncode(extRef);

            // Resolves an entity's numeric id from its external reference. The type names the
            // endpoint in lowercase and the response key as given. For example, "EquipmentType"
            // calls /equipmenttype/extref?extref=... and reads
            // ResponseRecord["EquipmentType"]["id"].
            string strResponseValue = GetRequest(getrequrl);

            // Exact, case-sensitive match on errorRecordNotFound; this lookup maps not-found to
            // -1, whereas the get... fetchers further down throw.
            if (strResponseValue == errorRecordNotFound)
                return -1;
            else
            {
                JObject ResponseRecord = JObject.Parse(strResponseValue);
                // The string cast yields null when id is absent or JSON null, and that case
                // returns -1.
                if ((string)ResponseRecord[type]["id"] != null)
                {
                    // {"Customer":{"id":42}} and {"Customer":{"id":"42"}} both give 42, since
                    // Json.NET converts numeric strings. An id such as "abc" makes the int cast
                    // throw, which is reported as -1 like a missing record.
                    try
                    {
                        return (int)ResponseRecord[type]["id"];
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
                else
                    return -1;
            }
        }

        /// <summary>
        /// Same lookup as getextRefID, but it matches on a code sent as the "code" query parameter
        /// to the same /extref endpoint. The reply is read the same way, and -1 means not found or
        /// no usable id.
        /// </summary>
        private static int getCodeID(string type, string code)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/" + type.ToLower() + "/extref?code=" + HttpUtility.UrlEncode(code);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                return -1;
            else
            {
                JObject ResponseRecord = JObject.Parse(strResponseValue);
                if ((string)ResponseRecord[type]["id"] != null)
                {
                    try
                    {
                        return (int)ResponseRecord[type]["id"];
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
                else
                    return -1;
            }
        }

        // customer functions
        public static int getCustomerID(string extRef)
        {
            // Wrappers like this pass a type name whose capitals must match the key in the reply,
            // because only the URL part is lowercased.
            return getextRefID("Customer", extRef);
        }

    
    
        public static int getSiteID(string extRef)
        {
            return getextRefID("Site", extRef);
        }

        /// <summary>
        /// Searches for a site by address parts and returns the raw JSON. HttpUtility.UrlEncode
        /// turns spaces into "+". A null part encodes to null and concatenates as empty, so that
        /// parameter is still sent, just blank.
        /// </summary>
        public static string getSiteUsingAddress(string address_1, string address_2, string city, string county, string postcode)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/findsite?address_1=" + HttpUtility.UrlEncode(address_1) + "&address_2=" + HttpUtility.UrlEncode(address_2) + "&city=" + HttpUtility.UrlEncode(city) + "&county=" + HttpUtility.UrlEncode(county) + "&postcode=" + HttpUtility.UrlEncode(postcode);

            string strResponseValue = GetRequest(getrequrl);

            // A not-found reply throws here instead of returning a sentinel.
            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Site Addresss:" + address_1 + " Not Found");
            else return strResponseValue;
        }

        public static int getSiteIDUsingAddress(string address_1, string address_2, string city, string county, string postcode)
        {
            // getSiteUsingAddress already throws on a not-found reply, so that case reaches the
            // caller as RallatiaObjectNotFoundException. The -1 results below come from a missing
            // or non-integer Site id.
            string strResponseValue = getSiteUsingAddress(address_1, address_2, city, county, postcode);

            if (strResponseValue == errorRecordNotFound)
                return -1;
            else
            {
                JObject ResponseRecord = JObject.Parse(strResponseValue);
                // Reads the id under the "Site" key, so {"Site":{"id":7}} gives 7.
                if ((string)ResponseRecord["Site"]["id"] != null)
                {
                    try
                    {
                        return (int)ResponseRecord["Site"]["id"];
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
                else
                    return -1;
            }
        }

        public static int getContactID(string extRef)
        {
            return getextRefID("Contact", extRef);
        }

 
        /// <summary>
        /// Reads the "targetversion" string the server reports. There is no not-found check here,
        /// so a reply that is not JSON makes JObject.Parse throw to the caller. An absent or null
        /// targetversion gives "".
        /// </summary>
        public static string getConnectorTargetVersion()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/connectorversion";

            string strResponseValue = GetRequest(getrequrl);

            JObject ResponseRecord = JObject.Parse(strResponseValue);
            if ((string)ResponseRecord["targetversion"] != null)
            {
                try
                {
                    return (string)ResponseRecord["targetversion"];
                }
                catch (Exception)
                {
                    return "";
                }
            }
            else
                return "";
        }

        /// <summary>
        /// Returns the reply's "ZIP" property through getJSONObjectString, with an empty second
        /// argument as in the location parsers below. The text is passed on without any decoding.
        /// </summary>
        public static string getConnectorZipAsBase64()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/connectorversion/openzipbase64";

            string strResponseValue = GetRequest(getrequrl);

            JObject ResponseRecord = JObject.Parse(strResponseValue);
            return getJSONObjectString(ResponseRecord, "", "ZIP");
        }

        /// <summary>
        /// Posts {"versionnumber": version}. Any reply without an "Error" property returns true. A
        /// reply with one raises ValidationFailureException carrying validationMessage's text.
        /// Failures are signalled only by exceptions, including a non-JSON reply that JObject.Parse
        /// rejects and the catch rethrows.
        /// </summary>
        public static bool setConnectorVersion(string version)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/connectorversion";

            JObject post = new JObject(
                new JProperty("versionnumber", version)
                );

            // Goes through Request's retry loop, so a transport failure is retried before anything
            // is parsed.
            string strResponseValue = PostRequest(getrequrl, post.ToString());

            try
            {
                JObject ResponseReturnValues = JObject.Parse(strResponseValue);

                // test to see if we have a validation failure
                if (ResponseReturnValues["Error"] != null)
                {
                    // raise an Exception that this did not succeed
                    throw new ValidationFailureException(validationMessage(ResponseReturnValues));
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return true;
        }
        
 
        /// <summary>
        /// Sends the caller's array unchanged as one request body. Success and failure are reported
        /// exactly as in setConnectorVersion.
        /// </summary>
        public static bool updateEquipment(JArray equipments)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipments/update";



            // JArray.ToString produces indented JSON, so the whole array travels in a single
            // request.
            string strResponseValue = PostRequest(getrequrl, equipments.ToString());

            try
            {
                // A reply that is a top-level JSON array rather than an object makes JObject.Parse
                // throw, and the catch below passes that on.
                JObject ResponseReturnValues = JObject.Parse(strResponseValue);

                // test to see if we have a validation failure
                if (ResponseReturnValues["Error"] != null)
                {
                    // raise an Exception that this did not succeed
                    throw new ValidationFailureException(validationMessage(ResponseReturnValues));
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return true;
        }
        
        // Equipment Functions
        // equipment functions
        public static int getEquipmentID(string extRef)
        {
            return getextRefID("Equipment", extRef);
        }
        public static int getMasterEquipmentID(string extRef)
        {
            return getextRefID("MasterEquipment", extRef);
        }

        public static int getEquipmentTypeID(string extRef)
        {
            return getextRefID("EquipmentType", extRef);
        }


        public static int getEquipmentAttributeID(string extRef)
        {
            return getextRefID("EquipmentAttribute", extRef);
        }


        public static int getFormBuilderID(string extRef)
        {
            return getextRefID("FormBuilder", extRef);
        }



        public static int getJobID(string extRef)
        {
            return getextRefID("Job", extRef);
        }


        /// <summary>
        /// Fetches /jobreportitem/{id}/jobreport and returns the parent report's id from the
        /// "JobReport" key. It gives -1 for a not-found reply or for a missing or non-integer id.
        /// </summary>
        public static int getJobReportIDusingReportItemID(int job_report_item_id)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/jobreportitem/" + job_report_item_id.ToString() + "/jobreport";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                return -1;
            else
            {
                JObject ResponseRecord = JObject.Parse(strResponseValue);
                if ((string)ResponseRecord["JobReport"]["id"] != null)
                {
                    try
                    {
                        return (int)ResponseRecord["JobReport"]["id"];
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
                else
                    return -1;
            }
        }

        public static int getJobTypeID(string extRef)
        {
            return getextRefID("JobType", extRef);
        }

        public static int getStoreID(string extRef)
        {
            return getextRefID("Store", extRef);
        }
        public static int getProductID(string extRef)
        {
            return getextRefID("Product", extRef);
        }
        public static int getProductCodeID(string code)
        {
            return getCodeID("Product", code);
        }



        /// <summary>
        /// Maps a priority description to its id by scanning the object from getJobPriorities,
        /// whose keys are ids and whose values are descriptions. With {"1":"High","2":"Low"}, "Low"
        /// gives 2. Matching is exact and case-sensitive ("low" finds nothing), the first match
        /// wins, and 0 comes back when nothing matches.
        /// </summary>
        public static int getJobPriorityID(string priorityDesc)
        {
            string prioritiesJSON = getJobPriorities();
            JObject priorities = JObject.Parse(prioritiesJSON);
            foreach (KeyValuePair<string, JToken> pair in priorities)
            {
                if (((String)pair.Value).Equals(priorityDesc))
                    return Convert.ToInt32(pair.Key);
            }

            return 0;
           
        }
        /// <summary>
        /// Reverse of getJobPriorityID: with the example above, 2 gives "Low". No match returns
        /// null rather than 0. Each key goes through Convert.ToInt32, so a non-numeric key throws
        /// FormatException.
        /// </summary>
        public static string getJobPriorityDesc(int priorityID)
        {
            string prioritiesJSON = getJobPriorities();
            JObject priorities = JObject.Parse(prioritiesJSON);
            foreach (KeyValuePair<string, JToken> pair in priorities)
            {
                if (Convert.ToInt32(pair.Key) == priorityID)
                {
                    return (string)pair.Value;
                }                
            }

            return null;

        }


        // personnel detail functions

        public static int getPersonnelDetailID(string extRef)
        {
            return getextRefID("PersonnelDetail", extRef);
        }
        
        /// <summary>
        /// Fetches all personnel locations and turns each array element into a PersonnelLocation. A
        /// not-found reply throws, and an empty JSON array gives an empty list.
        /// </summary>
        public static List<PersonnelLocation> getPersonnelLocations()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/personneldetails/location";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Locations Not Found");
            else
            {
                List<PersonnelLocation> loclist = new List<PersonnelLocation>();
                // The reply must be a JSON array of objects. A top-level object makes JArray.Parse
                // throw, and a non-object element makes the cast below throw.
                JArray DetailsArray = JArray.Parse(strResponseValue);
                int arraysize = DetailsArray.Count;
                for (int index = 0; index < arraysize; index++)
                {
                    JObject Details = (JObject)DetailsArray[index];
                    PersonnelLocation per_loc = new PersonnelLocation();

                    per_loc.id = getJSONObjectInt(Details, "", "id");
                    // The server's personnel_detail_id field is stored as personnel_id.
                    per_loc.personnel_id = getJSONObjectInt(Details, "", "personnel_detail_id");
                    // Coordinates stay as the server's text and are not converted to numbers.
                    per_loc.latitude = getJSONObjectString(Details, "", "latitude");
                    per_loc.longitude = getJSONObjectString(Details, "", "longitude");
                    per_loc.accuracy = getJSONObjectInt(Details, "", "accuracy");
                    // Each of the three flags is true only when the integer read is exactly 1; 0,
                    // 2 or any other value gives false.
                    per_loc.mock_loc_enabled = getJSONObjectInt(Details, "", "mock_loc_enabled") == 1;
                    per_loc.net_loc_enabled = getJSONObjectInt(Details, "", "net_loc_enabled") == 1;
                    per_loc.gps_loc_enabled = getJSONObjectInt(Details, "", "gps_loc_enabled") == 1;
                    per_loc.timestamp = getJSONObjectDateTime(Details, "", "timestamp");

                    // The list keeps the order of the elements in the reply.
                    loclist.Add(per_loc);
                }
                return loclist;
            }
          
        }


        /// <summary>
        /// Same pattern as getPersonnelLocations, applied to lone-worker status: one
        /// PersonnelLoneWorker per array element, and a not-found reply throws.
        /// </summary>
        public static List<PersonnelLoneWorker> getPersonnelLoneWorker()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/personneldetails/loneworker";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Lone workers Not Found");
            else
            {
                List<PersonnelLoneWorker> loneWorkerList = new List<PersonnelLoneWorker>();
                JArray DetailsArray = JArray.Parse(strResponseValue);
                int arraysize = DetailsArray.Count;
                for (int index = 0; index < arraysize; index++)
                {
                    JObject Details = (JObject)DetailsArray[index];
                    PersonnelLoneWorker loneWorker = new PersonnelLoneWorker();

                    // get fields
                    loneWorker.id = getJSONObjectInt(Details, "", "id");
                    // Again personnel_detail_id is stored under the name personnel_id.
                    loneWorker.personnel_id = getJSONObjectInt(Details, "", "personnel_detail_id");
                    // The status is kept as the server's text, with no mapping to fixed values.
                    loneWorker.lone_status = getJSONObjectString(Details, "", "lone_status");
                    loneWorker.lone_timestamp = getJSONObjectDateTime(Details, "", "lone_timestamp");

                    loneWorkerList.Add(loneWorker);
                }
                return loneWorkerList;
            }

        }

        /// <summary>
        /// Returns the personnel job-status JSON unparsed; a not-found reply throws.
        /// </summary>
        public static string getPersonnelJobStatus()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/personneldetails/jobs";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Lone workers Not Found");
            else return strResponseValue;

        }


        /// <summary>
        /// Start of the private fetchers. Each builds one endpoint URL and returns the reply text
        /// unparsed. A not-found reply becomes RallatiaObjectNotFoundException with the id in the
        /// message, and callers parse the JSON themselves.
        /// </summary>
        private static string getCustomer(int customerID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/customer/" + customerID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Customer ID:" + customerID.ToString() + " Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// The path ends in a literal "X". The external reference travels as the "extref" query
        /// parameter that Request adds and URL-encodes along with the auth value.
        /// </summary>
        private static string getCustomer(string external_ref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/customer/extref/X";

            string strResponseValue = GetRequest(getrequrl, external_ref);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Ext Ref:" + external_ref + " Not Found");
            else return strResponseValue;
        }


        /// <summary>
        /// Sites linked to one customer, returned as raw JSON.
        /// </summary>
        private static string getCustomerSites(int customerID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/customer/" + customerID.ToString() + "/sites";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Customer ID:" + customerID.ToString() + " Sites Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// This method and the next two each read one level of the URL hierarchy:
        /// /jobtype/{id}/workflows, /workflow/{id}/sections and /worksection/{id}/questions.
        /// </summary>
        private static string getJobTypeWorkflows(int jobTypeID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/jobtype/" + jobTypeID.ToString() + "/workflows";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Job Type ID:" + jobTypeID.ToString() + " Not Found");
            else return strResponseValue;
        }

        private static string getWorkflowSections(int workflowID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/workflow/" + workflowID.ToString() + "/sections";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Workflow ID:" + workflowID.ToString() + " Not Found");
            else return strResponseValue;
        }

        private static string getWorkSectionQuestions(int workSectionID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/worksection/" + workSectionID.ToString() + "/questions";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("WorkSection ID:" + workSectionID.ToString() + " Not Found");
            else return strResponseValue;
        }



        /// <summary>
        /// Collection endpoints like this take no parameters and return the whole collection as raw
        /// JSON; a not-found reply throws.
        /// </summary>
        public static string getCustomers()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/customers";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Customers Not Found");
            else return strResponseValue;
        }

        public static string getContacts()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/contacts";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Customers Not Found");
            else return strResponseValue;
        }


        public static string getSites()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/sites";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Sites Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// Single site by numeric id; the id goes straight into the path.
        /// </summary>
        private static string getSite(int siteID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/" + siteID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Site ID:" + siteID.ToString() + " Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// Same literal-"X" pattern as getCustomer(string): the reference goes in the extref query
        /// parameter.
        /// </summary>
        private static string getSite(string external_ref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/extref/X";

            string strResponseValue = GetRequest(getrequrl, external_ref);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Personnel Detail Ext Ref:" + external_ref + " Not Found");
            else return strResponseValue;
        }



        private static string getSiteContacts(int siteID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/" + siteID.ToString() + "/contacts";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Site ID:" + siteID.ToString() + " Contacts Not Found");
            else return strResponseValue;
        }

        private static string getSiteCustomers(int siteID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/" + siteID.ToString() + "/customers";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Site ID:" + siteID.ToString() + " Customers Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// Returns the id of the first customer in the array that has a non-null id, skipping
        /// entries without one. An empty array or a not-found reply gives -1. For example,
        /// [{"name":"a"},{"id":5},{"id":9}] gives 5.
        /// </summary>
        public static int getSiteCustomerID(int siteID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/" + siteID.ToString() + "/customers";

            string strResponseValue = GetRequest(getrequrl);
            if (strResponseValue == errorRecordNotFound)
                return -1;
            else
            {
                // get first item with an id
                JArray DetailsArray = JArray.Parse(strResponseValue);
                int arraysize = DetailsArray.Count;
                for (int index = 0; index < arraysize; index++)
                {
                    JObject Details = (JObject)DetailsArray[index];
                    if ((string)Details["id"] != null)
                    {
                        try
                        {
                            // The first id found decides the result: if it is not an integer, the
                            // method returns -1 at once instead of trying later entries.
                            return (int)Details["id"];
                        }
                        catch (Exception)
                        {
                            return -1;
                        }
                    }
                }
                return -1;
            }
        }




        /// <summary>
        /// Equipment installed at one site, as raw JSON.
        /// </summary>
        private static string getSiteEquipments(int siteID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/" + siteID.ToString() + "/equipments";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Site ID:" + siteID.ToString() + " Equipment Not Found");
            else return strResponseValue;
        }

       

        private static string getEquipment(int equipmentID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipment/" + equipmentID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment ID:" + equipmentID.ToString() + " Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// The reference goes in the extref query parameter, with a literal "X" in the path.
        /// </summary>
        private static string getEquipment(string external_ref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipment/extref/X";

            string strResponseValue = GetRequest(getrequrl, external_ref);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Ext Ref:" + external_ref + " Not Found");
            else return strResponseValue;
        }

        private static string getMasterEquipment(int masterequipmentID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/masterequipment/" + masterequipmentID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Master Equipment ID:" + masterequipmentID.ToString() + " Not Found");
            else return strResponseValue;
        }
       
            private static string getEquipmentType(int equipmenttypeID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipmenttype/" + equipmenttypeID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type ID:" + equipmenttypeID.ToString() + " Not Found");
            else return strResponseValue;
        }

        private static string getEquipments()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipments";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipments Not Found");
            else return strResponseValue;
        }

        private static string getEquipmentAttributes()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipmentattributes";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Attributes Not Found");
            else return strResponseValue;
        }
        
        private static string getEquipmentTypes()
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipmenttypes";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Types Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// entity_type is appended to the path as is, so a "/" in it adds another path segment.
        /// </summary>
        private static string getEntityQuestions(string entity_type)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/entityquestions/" + entity_type;

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Entity Questions Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// Here the reference goes into the path itself. Uri.EscapeDataString encodes "/", "?" and
        /// spaces as %2F, %3F and %20, keeping the reference a single segment. A null extref throws
        /// ArgumentNullException before any request is made.
        /// </summary>
        private static string getEquipmentType(string extref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipmenttype/extref/" + Uri.EscapeDataString(extref);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type With ExtRef:" + extref + " Not Found");
            else return strResponseValue;
        }


        /// <summary>
        /// This method and the next three read different sub-resources of one equipment type. They
        /// share the same not-found message and differ only in the final path segment.
        /// </summary>
        private static string getEquipmentTypeAttributes(int equipmentTypeID)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipmenttype/" + equipmentTypeID.ToString() + "/equipmentattributes";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type ID:" + equipmentTypeID.ToString() + " Equipment Attributes Not Found");
            else return strResponseValue;
        }

        private static string getEquipmentTypeAttributesData(int equipmentTypeID)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipmenttype/" + equipmentTypeID.ToString() + "/equipmenttypeattributes";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type ID:" + equipmentTypeID.ToString() + " Equipment Attributes Not Found");
            else return strResponseValue;
        }

        private static string getEquipmentTypeQuestions(int equipmentTypeID)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipmenttype/" + equipmentTypeID.ToString() + "/equipmenttypequestions";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type ID:" + equipmentTypeID.ToString() + " Equipment Attributes Not Found");
            else return strResponseValue;
        }

        private static string getEquipmentTypeAttributeList(int equipmentTypeID)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipmenttype/" + equipmentTypeID.ToString() + "/equipmentattributelist";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type ID:" + equipmentTypeID.ToString() + " Equipment Attributes Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// This method itself puts the reference in the query as extref=..., after a literal "x"
        /// path segment. Request then parses that query and re-serializes it with auth added.
        /// Parsing decodes the value and serializing encodes it again, so it reaches the server
        /// unchanged.
        /// </summary>
        private static string getEquipmentTypeAndAttributeList(string external_ref)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/equipmenttype/extref/x/equipmenttypeandattributelist?extref=" + HttpUtility.UrlEncode(external_ref);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type External Ref:" + external_ref + " Equipment Attributes Not Found");
            else return strResponseValue;
        }


        /// <summary>
        /// Single equipment type question by id; the not-found message reuses the Equipment Type
        /// wording.
        /// </summary>
        private static string getEquipmentTypeQuestion(int equipmenttypequestionID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipmenttypequestion/" + equipmenttypequestionID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Type ID:" + equipmenttypequestionID.ToString() + " Not Found");
            else return strResponseValue;
        }

        private static string getEquipmentAttribute(int equipmentattributeID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipmentattribute/" + equipmentattributeID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Attribute ID:" + equipmentattributeID.ToString() + " Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// The attribute's external reference is escaped into the path, as in
        /// getEquipmentType(string).
        /// </summary>
        private static string getEquipmentAttribute(string equipmentattributeExtRef)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipmentattribute/extref/" + Uri.EscapeDataString(equipmentattributeExtRef);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Attribute ExtRef:" + equipmentattributeExtRef + " Not Found");
            else return strResponseValue;
        }

        private static string getEquipmentAttributeValue(int equipmentattributevalueID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipmentattributevalue/" + equipmentattributevalueID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment Attribute Value ID:" + equipmentattributevalueID.ToString() + " Not Found");
            else return strResponseValue;
        }
        
        /// <summary>
        /// Attribute values attached to one equipment item.
        /// </summary>
        private static string getEquipmentAttributeValues(int equipmentID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipment/" + equipmentID.ToString() + "/attributevalues";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Equipment ID:" + equipmentID.ToString() + " Attribute Values Not Found");
            else return strResponseValue;
        }
        
        /// <summary>
        /// The task fetchers compare against errorRecordsNotFound, a constant separate from
        /// errorRecordNotFound. On a match they return null, so callers can treat "no tasks" as a
        /// result rather than an error.
        /// </summary>
        private static string getJobTasks(int jobID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/job/" + jobID.ToString() + "/tasks";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordsNotFound)
                // not a fatal error just means no tasks found.  Needs to return success here
                return null;
            else return strResponseValue;
        }


        /// <summary>
        /// Tasks of a job filtered by task external reference; the reference is escaped into the
        /// path.
        /// </summary>
        private static string getJobTasksByExtRef(int jobID, string extref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/job/" + jobID.ToString() + "/tasksByExtRef/" + Uri.EscapeDataString(extref);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordsNotFound)
                // not a fatal error just means no tasks found.  Needs to return success here
                return null;
            else return strResponseValue;
        }

        /// <summary>
        /// Active tasks of one equipment item by numeric id; null when the plural not-found text
        /// comes back.
        /// </summary>
        private static string getEquipmentActiveTasks(int equipmentID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipment/" + equipmentID.ToString() + "/activetasks";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordsNotFound)
                // not a fatal error just means no tasks found.  Needs to return success here
                return null;
            else return strResponseValue;
        }

        private static string getEquipmentTasksByExtRef(int equipmentID, string extref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipment/" + equipmentID.ToString() + "/tasksByExtRef/" + Uri.EscapeDataString(extref);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordsNotFound)
                // not a fatal error just means no tasks found.  Needs to return success here
                return null;
            else return strResponseValue;
        }

        /// <summary>
        /// Same as the equipment variant, keyed by site id.
        /// </summary>
        private static string getSiteActiveTasks(int siteID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/" + siteID.ToString() + "/activetasks";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordsNotFound)
                // not a fatal error just means no tasks found.  Needs to return success here
                return null;
            else return strResponseValue;
        }

        private static string getSiteTasksByExtRef(int siteID, string extref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/site/" + siteID.ToString() + "/tasksByExtRef/" + Uri.EscapeDataString(extref);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordsNotFound)
                // not a fatal error just means no tasks found.  Needs to return success here
                return null;
            else return strResponseValue;
        }

        /// <summary>
        /// Equipment is addressed here by its external reference in the path. Unlike the numeric-id
        /// variant, this compares against the singular errorRecordNotFound, though it still returns
        /// null on a match.
        /// </summary>
        private static string getEquipmentActiveTasks(string equipmentExtRef)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipment/extref/" + Uri.EscapeDataString(equipmentExtRef) + "/activetasks";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                // not a fatal error just means no tasks found.  Needs to return success here
                return null;
            else return strResponseValue;
        }

        /// <summary>
        /// A not-found reply throws here, and the message names both the task and the equipment
        /// references.
        /// </summary>
        private static string getEquipmentTasksByExtRef(string equipmentExtRef, string extref)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/equipment/extref/" + Uri.EscapeDataString(equipmentExtRef) + "/tasksByExtRef/" + Uri.EscapeDataString(extref);

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("EquipmentTask ExtRef: " + extref + " Not Found For Equipment ExtRef: " + equipmentExtRef);
            else return strResponseValue;
        }
        
        /// <summary>
        /// Single master-equipment attribute value by id.
        /// </summary>
        private static string getMasterEquipmentAttributeValue(int masterequipmentattributevalueID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/masterequipmentattributevalue/" + masterequipmentattributevalueID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Master Equipment Attribute Value ID:" + masterequipmentattributevalueID.ToString() + " Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// All attribute values of one master equipment item.
        /// </summary>
        private static string getMasterEquipmentAttributeValues(int masterequipmentID)
        {
            //Request for API

            string getrequrl = getAPIPath() + "/masterequipment/" + masterequipmentID.ToString() + "/attributevalues";

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("MasterEquipment ID:" + masterequipmentID.ToString() + " Attribute Values Not Found");
            else return strResponseValue;
        }


        /// <summary>
        /// Single form builder record by numeric id.
        /// </summary>
        private static string getFormBuilder(int formBuilderID)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/formbuilder/" + formBuilderID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Form Builder ID:" + formBuilderID.ToString() + " Not Found");
            else return strResponseValue;
        }

        /// <summary>
        /// Single contact by numeric id; a not-found reply throws with the id in the message.
        /// </summary>
        private static string getContact(int contactID)
        {
            //Request for API
            string getrequrl = getAPIPath() + "/contact/" + contactID.ToString();

            string strResponseValue = GetRequest(getrequrl);

            if (strResponseValue == errorRecordNotFound)
                throw new RallatiaObjectNotFoundException("Contact ID:" + contactID.ToString() + " Not Found");
            else return strResponseValue;
        }
            

    }
}
