using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroVio
{
    /// <summary>
    /// API to Access MiroVio on the Web
    /// </summary>
    public partial class CalneVik
    {
        #region Inner Classes
        /// <summary>
        /// Report Question to Reports
        /// </summary>
        public partial class ReportQuestion
        {
            /// <summary>
            /// Dictionary of actions to be fired based on answer
            /// </summary>
            public Dictionary<string,string> triggerRA { get; set; }

            /// <summary>
            /// Default constructor
            /// </summary>
            public ReportQuestion()
            {
                id = 0;
                field_name = "";
                field_type = "";
                default_value = "";
                status = 0;
                required = false;
                read_only = false;
                locked = false;
                in_job_history = false;
                remember_answer = false;
                multiple_lines = false;
                signoff_modify = false;
                question_type_id = 0;
                order = 0;
                extended_info = false;
                external_ref = "";

                options = new List<string>();
                codes = new List<string>();
                longtexts = new List<string>();
                reasons = new List<string>();
                triggerRA = new Dictionary<string, string>();
            }

            /// <summary>
            /// Constructor using External Reference
            /// </summary>
            /// <param name="extref">Destination External Reference</param>
            public ReportQuestion(string extref)
            {
                // The fetch is inside the try here. Unlike the ID constructor, an unknown external
                // reference gives a blank question with id 0, so a later Save creates a new record
                // rather than updating one.
                try
                {
                    var JSON = CalneVik.getReportQuestion(extref);
                    this.assignJSON(JSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    // This blank state must match the default constructor field for field.
                    // Otherwise a question that was not found would differ from a new one.
                    id = 0;
                    field_name = "";
                    field_type = "";
                    default_value = "";
                    status = 0;
                    required = false;
                    read_only = false;
                    locked = false;
                    in_job_history = false;
                    remember_answer = false;
                    multiple_lines = false;
                    signoff_modify = false;
                    question_type_id = 0;
                    order = 0;
                    extended_info = false;
                    external_ref = "";

                    options = new List<string>();
                    codes = new List<string>();
                    longtexts = new List<string>();
                    reasons = new List<string>();
                    triggerRA = new Dictionary<string, string>();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Constructor using ID
            /// </summary>
            /// <param name="reportQuestionID">Destination ID</param>
            public ReportQuestion(int reportQuestionID)
            {
                // The fetch runs outside the try. A not-found raised by the lookup itself
                // therefore propagates to the caller, and only a not-found raised while assigning
                // falls back to the blank state.
                var JSON = CalneVik.getReportQuestion(reportQuestionID);
                try
                {
                    this.assignJSON(JSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    id = 0;
                    field_name = "";
                    field_type = "";
                    default_value = "";
                    status = 0;
                    required = false;
                    read_only = false;
                    locked = false;
                    in_job_history = false;
                    remember_answer = false;
                    multiple_lines = false;
                    signoff_modify = false;
                    question_type_id = 0;
                    order = 0;
                    extended_info = false;
                    external_ref = "";

                    options = new List<string>();
                    codes = new List<string>();
                    longtexts = new List<string>();
                    reasons = new List<string>();
                    triggerRA = new Dictionary<string, string>();
                }
            }

            /// <summary>
            /// This expects the wrapped shape, with scalars under "ReportQuestion" and lists at the
            /// top level, as produced by asJSON.
            /// </summary>
            public ReportQuestion(JObject values)
            {
                try
                {
                    this.assignJSON(values);
                }
                catch (Exception ex)
                {
                    throw ex;

                }
            }

            /// <summary>
            /// Assign variables based on values in a Report Question JSON reply
            /// </summary>
            /// <param name="JSON">JSON to be parsed and assigned</param>
            private void assignJSON(string JSON)
            {
                //read values into string class
                JObject values = JObject.Parse(JSON);
                this.assignJSON(values);
            }
            /// <summary>
            /// Assign variables based on values in a Report Question JObject
            /// </summary>
            /// <param name="values">Values to assign</param>
            private void assignJSON(JObject values)
            {
                // All scalar values are read from inside the "ReportQuestion" wrapper, not from
                // the top level.
                this.id = CalneVik.getJSONObjectInt(values, "ReportQuestion", "id");
                this.field_name = CalneVik.getJSONObjectString(values, "ReportQuestion", "field_name");
                this.field_type = CalneVik.getJSONObjectString(values, "ReportQuestion", "field_type");
                this.default_value = CalneVik.getJSONObjectString(values, "ReportQuestion", "default_value");
                this.status = CalneVik.getJSONObjectInt(values, "ReportQuestion", "status");
                this.required = CalneVik.getJSONObjectBool(values, "ReportQuestion", "required");
                this.read_only = CalneVik.getJSONObjectBool(values, "ReportQuestion", "read_only");
                this.locked = CalneVik.getJSONObjectBool(values, "ReportQuestion", "locked");
                this.in_job_history = CalneVik.getJSONObjectBool(values, "ReportQuestion", "in_job_history");
                this.remember_answer = CalneVik.getJSONObjectBool(values, "ReportQuestion", "remember_answer");
                this.multiple_lines = CalneVik.getJSONObjectBool(values, "ReportQuestion", "multiple_lines");
                this.signoff_modify = CalneVik.getJSONObjectBool(values, "ReportQuestion", "signoff_modify");
                this.question_type_id = CalneVik.getJSONObjectInt(values, "ReportQuestion", "question_type_id");
                this.order = CalneVik.getJSONObjectInt(values, "ReportQuestion", "order");
                this.extended_info = CalneVik.getJSONObjectBool(values, "ReportQuestion", "extended_info");
                this.external_ref = CalneVik.getJSONObjectString(values, "ReportQuestion", "external_ref");

                // The lists are only created when missing and are never cleared. Loading into an
                // instance that already holds entries appends to them instead of replacing them.
                if (this.options == null) this.options = new List<string>();
                if (this.codes == null) this.codes = new List<string>();
                if (this.longtexts == null) this.longtexts = new List<string>();
                if (this.reasons == null) this.reasons = new List<string>();
                if (this.triggerRA == null) this.triggerRA = new Dictionary<string, string>();

                // A present but non-array "options" value makes this cast throw
                // InvalidCastException. A missing key leaves the list empty. The same applies to
                // the three lists below.
                if (values["options"] != null)
                {
                    JArray optionsJSON = (JArray)values["options"];
                    for (int i = 0; i < optionsJSON.Count; i++)
                    {
                        // ToString on a string token gives its text without quotes. An object or
                        // number element is stored as its JSON text.
                        this.options.Add(optionsJSON[i].ToString());
                    }
                }

                if (values["longtexts"] != null)
                {
                    JArray longtextsJSON = (JArray)values["longtexts"];
                    for (int i = 0; i < longtextsJSON.Count; i++)
                    {
                        this.longtexts.Add(longtextsJSON[i].ToString());
                    }
                }

                if (values["codes"] != null)
                {
                    JArray codesJSON = (JArray)values["codes"];
                    for (int i = 0; i < codesJSON.Count; i++)
                    {
                        this.codes.Add(codesJSON[i].ToString());
                    }
                }

                if (values["reasons"] != null)
                {
                    JArray reasonsJSON = (JArray)values["reasons"];
                    for (int i = 0; i < reasonsJSON.Count; i++)
                    {
                        this.reasons.Add(reasonsJSON[i].ToString());
                    }
                }

                // Only an object-shaped triggerRA is read. An array or a scalar under this key is
                // skipped silently, which leaves the dictionary as it was.
                if (values["triggerRA"] != null)
                {
                    if (values["triggerRA"] is JObject)
                    {
                        JObject triggerRAJSON = (JObject)values["triggerRA"];
                        foreach (KeyValuePair<string, JToken> pair in triggerRAJSON)
                        {
                            // Each value is stored as its token text, so a nested object or number
                            // becomes its JSON string. Add throws on a key already in the
                            // dictionary, and that can happen when this object is loaded twice.
                            this.triggerRA.Add(pair.Key, pair.Value.ToString());
                        }
                    }
                }

            }

            /// <summary>
            /// Returns the Report Question as a JSON string
            /// </summary>
            /// <returns>JSON string</returns>
            public string asJSON()
            {
                // Booleans go out as 1 or 0, not true or false. Scalar fields sit inside a
                // "ReportQuestion" wrapper object, and the lists sit beside that wrapper at the
                // top level. This is the same shape assignJSON reads back.
                JObject fields = new JObject(
                    new JProperty("id", this.id),
                    new JProperty("field_name", this.field_name),
                    new JProperty("field_type", this.field_type),
                    new JProperty("default_value", this.default_value),
                    new JProperty("status", this.status),
                    new JProperty("required", (this.required ? 1 : 0)),
                    new JProperty("read_only", (this.read_only ? 1 : 0)),
                    new JProperty("locked", (this.locked ? 1 : 0)),
                    new JProperty("in_job_history", (this.in_job_history ? 1 : 0)),
                    new JProperty("remember_answer", (this.remember_answer ? 1 : 0)),
                    new JProperty("multiple_lines", (this.multiple_lines ? 1 : 0)),
                    new JProperty("signoff_modify", (this.signoff_modify ? 1 : 0)),
                    new JProperty("question_type_id", this.question_type_id),
                    new JProperty("order", this.order),
                    new JProperty("extended_info", (this.extended_info ? 1 : 0)),
                    new JProperty("external_ref", this.external_ref)
                );
                // The top-level keys here are the ones assignJSON looks up directly on the reply,
                // so renaming one breaks the round trip.
                JObject body = new JObject(new JProperty("ReportQuestion", fields));

                body.Add(new JProperty("options", this.options));
                body.Add(new JProperty("reasons", this.reasons));
                // triggerRA is always sent as an object, even when empty ({}), and never as null
                // or an array.
                JObject triggerJSON = new JObject();
                foreach (KeyValuePair<string, string> entry in this.triggerRA)
                {
                    triggerJSON.Add(new JProperty(entry.Key, entry.Value));
                }
                body.Add("triggerRA" , triggerJSON);
                body.Add(new JProperty("codes", this.codes));
                body.Add(new JProperty("longtexts", this.longtexts));


                return body.ToString();
            }

            /// <summary>
            /// Validate against obvious Report Question
            /// </summary>
            /// <returns>True means Report Question values passed the validation check</returns>
            public bool Validate()
            {
                //validate report question
                string errors = "";
                //we need these fields
                if (field_name == String.Empty || field_name == null) errors = "Field Name cannot be blank";
                // Each failing check overwrites errors, so only the last failing message is
                // reported. When both fields are blank, the caller sees "Field Type cannot be
                // blank".
                if (field_type == String.Empty || field_type == null) errors = "Field Type cannot be blank";
               

                // This either returns true or throws. It never returns false.
                if (errors != "")
                    throw new ValidationFailureException(errors);
                else
                    return true;
            }

            /// <summary>
            /// Delete the current Report Question
            /// </summary>
            /// <returns>True if Report Question deleted</returns>
            public bool Delete()
            {
                //return true if report question is deleted
                string _url = CalneVik.getAPIPath() + "/reportquestion/" + this.id.ToString();
                // Exceptions from the request itself are raised before the try, so they reach the
                // caller instead of turning into false.
                string response = CalneVik.DeleteRequest(_url, "");
                // A reply that cannot be parsed as JSON, or one that carries "Error", gives false.
                // Any other parsable reply gives true, whether or not it carries "Success".
                try
                {
                    JObject responseValues = JObject.Parse(response);
                    if (responseValues["Error"] != null) return false;
                    if (responseValues["Success"] != null){
                        // This takes effect only when the object was never saved (id 0). A reply
                        // without "id" converts null to 0.
                        if (this.id == 0) this.id = Convert.ToInt32((string)responseValues["id"]);
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Save the current state of the Report Question
            /// </summary>
            /// <returns>RecordID</returns>
            public int Save()
            {
                //create URL
                string _url = CalneVik.getAPIPath() + (this.id == 0 ? "/reportquestions" : "/reportquestion/" + this.id.ToString());
                //don't validate, leave that up to the api

                //open URL and pass JSON Data
                string returnJSON = CalneVik.PostRequest(_url, this.asJSON());

                //expect back JSON data on what happened
                try
                {
                    //read values into string class
                    JObject values = JObject.Parse(returnJSON);


                    //check for success
                    if (values["Success"] != null) //we have success
                    {
                        // An id of 0 means the record is new. The service's id is adopted once, so
                        // the next Save goes to the item URL and updates instead of creating
                        // again. An existing id is never replaced by the reply.
                        if (this.id == 0) this.id = Convert.ToInt32((string)values["id"]);
                    }
                    // This is checked after "Success", so a reply carrying both still throws. In
                    // that case the id may already have been set by the step above.
                    if (values["Error"] != null) //throw an error
                    {
                        // The exception message is built from the service's error body, so callers
                        // see the service's wording rather than the local Validate text.
                        throw new ValidationFailureException(CalneVik.validationMessage(values));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // Returns the id kept on the object. For an update, this is the id it already had,
                // whatever the reply says.
                return this.id;
            }
        }

        /// <summary>
        /// Entity Question used to extend entities
        /// </summary>
        public class EntityQuestion
        {
            /// <summary>
            /// Types of Entities
            /// </summary>
            public static class EntityTypes
            {
                /// <summary>
                /// Personnel
                /// </summary>
                public static string PersonnelDetail = "PersonnelDetail";
                /// <summary>
                /// Customer
                /// </summary>
                public static string Customer = "Customer";
                /// <summary>
                /// Site
                /// </summary>
                public static string Site = "Site";
                /// <summary>
                /// Contact
                /// </summary>
                public static string Contact = "Contact";
            }

            /// <summary>
            /// Unique ID for the Entity Question
            /// </summary>
            public int id { get; set; }
            /// <summary>
            /// Entity this question relates to
            /// </summary>
            public string entity_type { get; set; }
            /// <summary>
            /// What question type this is
            /// </summary>
            public int question_type_id { get; set; }
            /// <summary>
            /// Field name in the UI
            /// </summary>
            public string field_name { get; set; }
            /// <summary>
            /// Type of field
            /// </summary>
            public string field_type { get; set; }
            /// <summary>
            /// Default value to present when a new Entity is created
            /// </summary>
            public string default_value { get; set; }
            /// <summary>
            /// Position on the UI
            /// </summary>
            public int order { get; set; }
            /// <summary>
            /// Requried when saving
            /// </summary>
            public bool required { get; set; }
            /// <summary>
            /// Allow multiple lines for input
            /// </summary>
            public bool multiple_lines { get; set; }
            /// <summary>
            /// Link to other systems
            /// </summary>
            public string external_ref { get; set; }
            /// <summary>
            /// Status
            /// </summary>
            public int status { get; set; }
            /// <summary>
            /// Used to identify the additional info that should be included with the question
            /// </summary>
            public bool extended_info { get; set; }
            /// <summary>
            /// List of avaiable options
            /// </summary>
            public List<string> options { get; set; }

            /// <summary>
            /// List of longtexts linked to this question
            /// </summary>
            public List<string> longtexts { get; set; }

            /// <summary>
            /// List of codes linked to this question
            /// </summary>
            public List<string> codes { get; set; }

            /// <summary>
            /// List of reasons linked to this question
            /// </summary>
            public List<string> reasons { get; set; }


            /// <summary>
            /// Default Constructor
            /// </summary>
            public EntityQuestion()
            {
                this.id = 0;
                this.entity_type = "";
                this.field_name = "";
                this.field_type = "";
                this.default_value = "";
                this.status = 0;
                this.required = false;
                this.multiple_lines = false;
                this.question_type_id = 0;
                this.order = 0;
                this.extended_info = false;
                this.external_ref = "";

                this.options = new List<string>();
                this.codes = new List<string>();
                this.longtexts = new List<string>();
                this.reasons = new List<string>();
            }

            /// <summary>
            /// Find by External Reference constructor
            /// </summary>
            /// <param name="extref"></param>
            public EntityQuestion(string extref)
            {
                // An unknown external reference yields a blank question with id 0, so Save would
                // then create a new record.
                try
                {
                    var JSON = CalneVik.getEntityQuestion(extref);
                    this.assignJSON(JSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    // Keep this in step with the default constructor so a question that was not
                    // found looks exactly like a new one.
                    this.id = 0;
                    this.entity_type = "";
                    this.field_name = "";
                    this.field_type = "";
                    this.default_value = "";
                    this.status = 0;
                    this.required = false;
                    this.multiple_lines = false;
                    this.question_type_id = 0;
                    this.order = 0;
                    this.extended_info = false;
                    this.external_ref = "";

                    this.options = new List<string>();
                    this.codes = new List<string>();
                    this.longtexts = new List<string>();
                    this.reasons = new List<string>();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Find by ID constructor
            /// </summary>
            /// <param name="EntityQuestionID"></param>
            public EntityQuestion(int EntityQuestionID)
            {
                // The lookup runs outside the try, so a not-found from the fetch reaches the
                // caller. Only a not-found raised while assigning is reset to blank.
                var JSON = CalneVik.getEntityQuestion(EntityQuestionID);
                try
                {
                    this.assignJSON(JSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    this.id = 0;
                    this.entity_type = "";
                    this.field_name = "";
                    this.field_type = "";
                    this.default_value = "";
                    this.status = 0;
                    this.required = false;
                    this.multiple_lines = false;
                    this.question_type_id = 0;
                    this.order = 0;
                    this.extended_info = false;
                    this.external_ref = "";

                    this.options = new List<string>();
                    this.codes = new List<string>();
                    this.longtexts = new List<string>();
                    this.reasons = new List<string>();
                }
            }

            /// <summary>
            /// Load with JObject
            /// </summary>
            /// <param name="values">Values to populate with</param>
            public EntityQuestion(JObject values)
            {
                try
                {
                    this.assignJSON(values);
                }
                catch (Exception ex)
                {
                    throw ex;

                }
            }



            /// <summary>
            /// Assign Values from JSON
            /// </summary>
            /// <param name="JSON">JSON to Process</param>
            private void assignJSON(string JSON)
            {
                JObject values = JObject.Parse(JSON);
                this.assignJSON(values);
            }
            /// <summary>
            /// Assign Values from JSON
            /// </summary>
            /// <param name="values">JSON values to process</param>
            private void assignJSON(JObject values)
            {
                // Same layout as ReportQuestion: scalars are read from the "EntityQuestion"
                // wrapper and lists from the top level. There is no triggerRA here.
                this.id = CalneVik.getJSONObjectInt(values, "EntityQuestion", "id");
                this.entity_type = CalneVik.getJSONObjectString(values, "EntityQuestion", "entity_type");
                this.field_name = CalneVik.getJSONObjectString(values, "EntityQuestion", "field_name");
                this.field_type = CalneVik.getJSONObjectString(values, "EntityQuestion", "field_type");
                this.default_value = CalneVik.getJSONObjectString(values, "EntityQuestion", "default_value");
                this.status = CalneVik.getJSONObjectInt(values, "EntityQuestion", "status");
                this.required = CalneVik.getJSONObjectBool(values, "EntityQuestion", "required");
                this.multiple_lines = CalneVik.getJSONObjectBool(values, "EntityQuestion", "multiple_lines");
                this.question_type_id = CalneVik.getJSONObjectInt(values, "EntityQuestion", "question_type_id");
                this.order = CalneVik.getJSONObjectInt(values, "EntityQuestion", "order");
                this.extended_info = CalneVik.getJSONObjectBool(values, "EntityQuestion", "extended_info");
                this.external_ref = CalneVik.getJSONObjectString(values, "EntityQuestion", "external_ref");

                // The lists are appended to, never cleared, so loading twice doubles their
                // entries.
                if (this.options == null) this.options = new List<string>();
                if (this.codes == null) this.codes = new List<string>();
                if (this.longtexts == null) this.longtexts = new List<string>();
                if (this.reasons == null) this.reasons = new List<string>();

                // A non-array value under any of these list keys throws InvalidCastException. A
                // missing key leaves the list empty.
                if (values["options"] != null)
                {
                    JArray optionsJSON = (JArray)values["options"];
                    for (int i = 0; i < optionsJSON.Count; i++)
                    {
                        this.options.Add(optionsJSON[i].ToString());
                    }
                }

                if (values["longtexts"] != null)
                {
                    JArray longtextsJSON = (JArray)values["longtexts"];
                    for (int i = 0; i < longtextsJSON.Count; i++)
                    {
                        this.longtexts.Add(longtextsJSON[i].ToString());
                    }
                }

                if (values["codes"] != null)
                {
                    JArray codesJSON = (JArray)values["codes"];
                    for (int i = 0; i < codesJSON.Count; i++)
                    {
                        this.codes.Add(codesJSON[i].ToString());
                    }
                }

                if (values["reasons"] != null)
                {
                    JArray reasonsJSON = (JArray)values["reasons"];
                    for (int i = 0; i < reasonsJSON.Count; i++)
                    {
                        this.reasons.Add(reasonsJSON[i].ToString());
                    }
                }
            }

            /// <summary>
            /// Returns the Entity Question as a JSON string
            /// </summary>
            /// <returns>JSON string</returns>
            public string asJSON()
            {
                // Booleans are encoded as 1 or 0. entity_type is expected to be one of the
                // EntityTypes strings, but that is not checked here.
                JObject fields = new JObject(
                    new JProperty("id", this.id),
                    new JProperty("entity_type", this.entity_type),
                    new JProperty("field_name", this.field_name),
                    new JProperty("field_type", this.field_type),
                    new JProperty("default_value", this.default_value),
                    new JProperty("status", this.status),
                    new JProperty("required", (this.required ? 1 : 0)),
                    new JProperty("multiple_lines", (this.multiple_lines ? 1 : 0)),
                    new JProperty("question_type_id", this.question_type_id),
                    new JProperty("order", this.order),
                    new JProperty("extended_info", (this.extended_info ? 1 : 0)),
                    new JProperty("external_ref", this.external_ref)
                );
                // The lists are added beside the wrapper, matching the layout assignJSON reads.
                JObject body = new JObject(new JProperty("EntityQuestion", fields));

                body.Add(new JProperty("options", this.options));
                body.Add(new JProperty("reasons", this.reasons));
                body.Add(new JProperty("codes", this.codes));
                body.Add(new JProperty("longtexts", this.longtexts));

                return body.ToString();
            }

            /// <summary>
            /// Check that the Entity Question is valid
            /// </summary>
            /// <returns>True means Entity Question values passed the validation check</returns>
            public bool Validate()
            {
                string errors = "";
                // Later checks overwrite earlier messages, so only the last blank field is named
                // in the exception.
                if (field_name == String.Empty || field_name == null) errors = "Field Name cannot be blank";
                if (field_type == String.Empty || field_type == null) errors = "Field Type cannot be blank";


                if (errors != "")
                    throw new ValidationFailureException(errors);
                else
                    return true;
            }
            /// <summary>
            /// Delete the Entity Question
            /// </summary>
            /// <returns>True for deleted</returns>
            public bool Delete()
            {
                //return true if entity question is deleted
                string _url = CalneVik.getAPIPath() + "/entityquestion/" + this.id.ToString();
                // Request failures propagate. An unparsable reply or an "Error" reply turns into
                // false, and any other parsable reply gives true.
                string response = CalneVik.DeleteRequest(_url, "");
                try
                {
                    JObject responseValues = JObject.Parse(response);
                    if (responseValues["Error"] != null) return false;
                    if (responseValues["Success"] != null)
                    {
                        if (this.id == 0) this.id = Convert.ToInt32((string)responseValues["id"]);
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
                return true;
            }


            /// <summary>
            /// Save the Entity Question
            /// </summary>
            /// <returns>ID of the Entity Question</returns>
            public int Save()
            {
                //create URL
                string _url = CalneVik.getAPIPath() + (this.id == 0 ? "/entityquestions" : "/entityquestion/" + this.id.ToString());
                //don't validate, leave that up to the api

                //open URL and pass JSON Data
                string returnJSON = CalneVik.PostRequest(_url, this.asJSON());

                //expect back JSON data on what happened
                try
                {
                    //read values into string class
                    JObject values = JObject.Parse(returnJSON);


                    //check for success
                    if (values["Success"] != null) //we have success
                    {
                        // The id is assigned only on the first save (id 0), which switches later
                        // saves to the update URL.
                        if (this.id == 0) this.id = Convert.ToInt32((string)values["id"]);
                    }
                    // Checked even after success, so a reply with both keys throws.
                    if (values["Error"] != null) //throw an error
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(values));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }


                // For updates, this is the id the object already had.
                return this.id;
            }
        }

        /// <summary>
        /// Workbook object
        /// </summary>
        public class Workbook
        {
            /// <summary>
            /// ID of the workbook object
            /// </summary>
            public int id { get; set; }

            /// <summary>
            /// Customer ID used by the workbook if any
            /// </summary>
            public int customer_id { get; set; }
            /// <summary>
            /// Code used by the workbook
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Description of the workbook
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Status of the workbook
            /// </summary>
            public int status { get; set; }
            /// <summary>
            /// External Reference used by the workbook
            /// </summary>
            public string external_ref { get; set; }

            /// <summary>
            /// Get all WorkbookCodes associated with this Workbook
            /// </summary>
            /// <returns>List of WorkbookCodes</returns>
            public List<WorkbookCode> GetWorkbookCodes()
            {
                List<WorkbookCode> workbookCodesList = new List<WorkbookCode>();
                var JSON = CalneVik.getWorkbookWorkbookCodes(this.id);
                // The reply is expected to hold an array under "WorkbookCode". If the key is
                // missing, the Count below throws NullReferenceException. An empty array gives an
                // empty list.
                JArray workbookCodes = (JArray)JObject.Parse(JSON)["WorkbookCode"];
                int workbookCodeCount = workbookCodes.Count;
                for (int i = 0; i < workbookCodeCount; i++)
                {
                    JObject wbcvalues = (JObject)workbookCodes[i];
                    // Each element is rewrapped as {"WorkbookCode": {...}}, the same shape a
                    // single-code reply has. This lets one WorkbookCode constructor serve both
                    // paths.
                    JObject wrapped = new JObject(new JProperty("WorkbookCode", wbcvalues));
                    WorkbookCode workbookCode = new WorkbookCode(wrapped);
                    workbookCodesList.Add(workbookCode);
                }
                return workbookCodesList;
            }

            /// <summary>
            /// Get a WorkbookCode using the WorkbookCode Code
            /// </summary>
            /// <param name="code"></param>
            /// <returns>WorkbookCode</returns>
            public WorkbookCode GetWorkbookCodeUsingCode(string code)
            {
                // The code is passed on to the lookup as given. The reply is handed over whole,
                // still in its wrapped form.
                var JSON = CalneVik.getWorkbookWorkbookCode(this.id, code);
                JObject values = JObject.Parse(JSON);
                return new WorkbookCode(values);
            }

            /// <summary>
            /// Add a WorkbookCode to the Workbook
            /// </summary>
            /// <param name="newWorkbookCode"></param>
            /// <returns>new Workbook Code ID</returns>
            public int AddWorkbookCode(WorkbookCode newWorkbookCode)
            {
                //create URL
                string _url = CalneVik.getAPIPath() + "/workbook/" + this.id.ToString() + "/code";
                string returnJSON = CalneVik.PostRequest(_url, newWorkbookCode.asJSON());
                try
                {
                    //read values into string class
                    JObject values = JObject.Parse(returnJSON);
                    
                    //check for success
                    if (values["Success"] != null) //we have success
                    {
                        // Unlike Save, the id is overwritten even when the passed code already had
                        // one. A reply without "id" sets it to 0.
                        newWorkbookCode.id = Convert.ToInt32((string)values["id"]);
                    }
                    // An "Error" reply throws after any id assignment above, so the caller's
                    // object may already hold a changed id.
                    if (values["Error"] != null) //throw an error
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(values));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return newWorkbookCode.id;
            }

            /// <summary>
            /// Add a list of WorkbookCodes to the Workbook
            /// </summary>
            /// <param name="newWorkbookCodes"></param>
            /// <returns>1 if sucessful</returns>
            public int AddWorkbookCodes(List<WorkbookCode> newWorkbookCodes)
            {
                JArray create = new JArray();
                foreach (WorkbookCode workbookcode in newWorkbookCodes)
                {
                    // workbook_id is always taken from this workbook, not from each code's own
                    // workbook_id. Booleans are sent as 1 or 0.
                    JObject newWorkbookCodeJSON = new JObject(
                        new JProperty("WorkbookCode", new JObject(
                                new JProperty("id", workbookcode.id),
                                new JProperty("workbook_id", this.id),
                                new JProperty("code", workbookcode.code),
                                new JProperty("description", workbookcode.description),
                                new JProperty("additional_description", workbookcode.additional_description),
                                new JProperty("uom", workbookcode.uom),
                                new JProperty("visible_website_only",
                                    (workbookcode.visible_website_only ? 1 : 0)),
                                new JProperty("status", workbookcode.status),
                                new JProperty("external_ref", workbookcode.external_ref)))
                    );

                    // An empty input list still posts a body whose "WorkbookCodes" array is empty.
                    create.Add(newWorkbookCodeJSON);
                }

                JObject newWorkbookCodesJSON = new JObject(
                    new JProperty("WorkbookCodes", create)
                );

                //create URL
                string _url = CalneVik.getAPIPath() + "/workbook/" + this.id.ToString() + "/codes";
                //don't validate, let the api do it
                string returnJSON = CalneVik.PostRequest(_url, newWorkbookCodesJSON.ToString());

                //expect back JSON data on what happened
                try
                {
                    //read values into string class
                    JObject values = JObject.Parse(returnJSON);


                    //check for success
                    if (values["Success"] != null) //we have success
                    {
                    }
                    // The success branch does nothing. The ids created by the service are not
                    // written back to the passed codes.
                    if (values["Error"] != null) //throw an error
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(values));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;

                }
                // Returns 1 whenever no error was raised. The return value says nothing about how
                // many codes were created.
                return 1;
            }

            /// <summary>
            /// Default contructor
            /// </summary>
            public Workbook()
            {
                this.id = 0;
                this.customer_id = 0;
                this.code = "";
                this.description = "";
                this.status = 0;
                this.external_ref = "";
            }

            /// <summary>
            /// WorkbookID constructor
            /// </summary>
            /// <param name="WorkbookID"></param>
            public Workbook(int WorkbookID)
            {
                // The fetch happens outside the try, so a not-found from the lookup reaches the
                // caller. Only one raised during assignment resets the fields.
                var JSON = CalneVik.getWorkbook(WorkbookID);
                try
                {
                    this.assignJSON(JSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    this.id = 0;
                    this.customer_id = 0;
                    this.code = "";
                    this.description = "";
                    this.status = 0;
                    this.external_ref = "";
                }
            }

            /// <summary>
            /// WorkbookID (external reference) constructor
            /// </summary>
            /// <param name="external_reg"></param>
            public Workbook(string external_reg)
            {
                try
                {
                    // An unknown external reference gives a blank workbook with id 0, so Save
                    // would create a new one.
                    var JSON = CalneVik.getWorkbook(external_reg);
                    this.assignJSON(JSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    this.id = 0;
                    this.customer_id = 0;
                    this.code = "";
                    this.description = "";
                    this.status = 0;
                    this.external_ref = "";
                }
            }

            /// <summary>
            /// Workbook Constructor using JObject
            /// </summary>
            /// <param name="values"></param>
            public Workbook(JObject values)
            {
                try
                {
                    this.assignJSON(values);
                }
                catch (Exception ex)
                {
                    throw ex;

                }
            }

            /// <summary>
            /// Create object from JSON
            /// </summary>
            /// <param name="JSON"></param>
            private void assignJSON(string JSON)
            {

                JObject values = JObject.Parse(JSON);
                this.assignJSON(values);
            }

            /// <summary>
            /// Assign values from a Workbook JObject
            /// </summary>
            /// <param name="values">JSON values to process</param>
            private void assignJSON(JObject values)
            {
                // All fields are read from inside the "Workbook" wrapper object.
                this.id = CalneVik.getJSONObjectInt(values, "Workbook", "id");
                this.customer_id = CalneVik.getJSONObjectInt(values, "Workbook", "customer_id");
                this.code = CalneVik.getJSONObjectString(values, "Workbook", "code");
                this.description = CalneVik.getJSONObjectString(values, "Workbook", "description");
                this.status = CalneVik.getJSONObjectInt(values, "Workbook", "status");
                this.external_ref = CalneVik.getJSONObjectString(values, "Workbook", "external_ref");
            }

            /// <summary>
            /// Returns the Workbook as a JSON string
            /// </summary>
            /// <returns>JSON string</returns>
            public string asJSON()
            {
                // This uses the same single-wrapper shape that assignJSON reads.
                JObject body = new JObject(
                    new JProperty("Workbook", new JObject(
                        new JProperty("id", this.id),
                        new JProperty("customer_id", this.customer_id),
                        new JProperty("code", this.code),
                        new JProperty("description", this.description),
                        new JProperty("status", this.status),
                        new JProperty("external_ref", this.external_ref)
                    )));
                return body.ToString();
            }

            /// <summary>
            /// Validate against obvious Workbook
            /// </summary>
            /// <returns>True means Workbook values passed the validation check</returns>
            public bool Validate()
            {
                //validate workbook
                string errors = "";
                                    //we need these fields
                if (code == String.Empty || code == null) errors = "Code cannot be blank";
                // This overwrites any earlier message, so when both fields are blank only the
                // description error is reported.
                if (description == String.Empty || description == null) errors = "Description cannot be blank";


                // This either returns true or throws. It never returns false.
                if (errors != "")
                    throw new ValidationFailureException(errors);
                else
                    return true;
            }

            /// <summary>
            /// Delete the Workbook
            /// </summary>
            /// <returns>True means delete successful</returns>
            public bool Delete()
            {
                //return true if workbook is deleted
                string _url = CalneVik.getAPIPath() + "/Workbook/" + this.id.ToString();
                // Request failures propagate to the caller. An unparsable or "Error" reply gives
                // false.
                string response = CalneVik.DeleteRequest(_url, "");
                try
                {
                    JObject responseValues = JObject.Parse(response);
                    if (responseValues["Error"] != null) return false;
                    if (responseValues["Success"] != null)
                    {
                        // The id is adopted only when the object was never saved.
                        if (this.id == 0) this.id = Convert.ToInt32((string)responseValues["id"]);
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Save the Workbook
            /// </summary>
            /// <returns>The Workbook ID</returns>
            public int Save()
            {
                //create URL
                string _url = CalneVik.getAPIPath() + (this.id == 0 ? "/Workbooks" : "/Workbook/" + this.id.ToString());
                //don't validate, leave that up to the api

                //open URL and pass JSON Data
                string returnJSON = CalneVik.PostRequest(_url, this.asJSON());

                //expect back JSON data on what happened
                try
                {
                    //read values into string class
                    JObject values = JObject.Parse(returnJSON);


                    //check for success
                    if (values["Success"] != null) //we have success
                    {
                        // An id of 0 means the workbook is new. Storing the returned id makes the
                        // next Save an update to "/Workbook/{id}".
                        if (this.id == 0) this.id = Convert.ToInt32((string)values["id"]);
                    }
                    // This is checked after "Success", so a reply carrying both still throws.
                    if (values["Error"] != null) //throw an error
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(values));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }


                // For updates, this returns the existing id unchanged.
                return this.id;
            }
        }

        /// <summary>
        /// Workbook Code that can be linked to Jobs or Workorders
        /// </summary>
        public partial class WorkbookCode
        {
            /// <summary>
            /// ID of the WorkbookCode
            /// </summary>
            public int id { get; set; }

            /// <summary>
            /// Code used to link to WorkOrderTime or Job
            /// </summary>
            public string code { get; set; }

            /// <summary>
            /// Description of the code
            /// </summary>
            public string description { get; set; }

            /// <summary>
            /// Additional description 
            /// </summary>
            public string additional_description { get; set; }

            /// <summary>
            /// Unit of Measure used for the code
            /// </summary>
            public string uom { get; set; }

            /// <summary>
            /// Indicator that this code should only be visible on the website
            /// </summary>
            public bool visible_website_only { get; set; }

            /// <summary>
            /// Status of the code
            /// </summary>
            public int status { get; set; }

            /// <summary>
            /// Workbook ID of this WorkbookCode
            /// </summary>
            public int workbook_id { get; set; }

            /// <summary>
            /// External reference of the code
            /// </summary>
            public string external_ref { get; set; }

            /// <summary>
            /// Default constructor
            /// </summary>
            public WorkbookCode()
            {
                // An id of 0 marks a code that has not been saved. AddWorkbookCode replaces it
                // with the service's id.
                this.id = 0;
                this.workbook_id = 0;
                this.code = "";
                this.description = "";
                this.additional_description = "";
                this.uom = "";
                this.visible_website_only = false;
                this.status = 0;
                this.external_ref = "";
            }
        }
        #endregion




    }
}
