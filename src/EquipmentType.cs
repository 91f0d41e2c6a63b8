/*
 * Maps equipment types, their questions and their attributes between this client and a remote JSON
 * API. Constructors given an id or external reference fetch a JSON string, parse it with
 * Newtonsoft JObject and copy fields across, mostly through the shared getJSONObject helpers, with
 * scalars read under a wrapper key such as EquipmentType. Writes go the other way: asJSON builds
 * the same wrapped layout, and Save or an Add method posts it. The reply is then checked for
 * Success and Error keys, taking the new id on Success and throwing ValidationFailureException on
 * Error. EquipmentType reaches its attributes and questions through follow-up requests keyed by
 * its own id, so that id has to be set first.
 */
namespace MiroVio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class CalneVik
    {
        /// <summary>
        /// Remote equipment type record: the scalar fields come from the fetched EquipmentType
        /// object, and equipmentAttributes is filled by a separate request once id is known.
        /// </summary>
        public class EquipmentType
        {
            // Properties -------------------------
            public int id { get; set; }
            public string external_ref { get; set; }
            public string title { get; set; }
            public string description { get; set; }
            /// <summary>
            /// Private, yet still read from and written to JSON, so its value is carried through
            /// Save without being settable from outside.
            /// </summary>
            int status { get; set; }
            public DateTime created { get; set; }
            /// <summary>
            /// Null after the default constructor; the loading constructors and
            /// copyQuestionsAndAttributesFrom fill it from getAttributes.
            /// </summary>
            public List<EquipmentAttribute> equipmentAttributes { get; set; }

            // Constructors  ----------------------
            public EquipmentType()
            {
            }
            /// <summary>
            /// Loads by numeric id. A failure inside getEquipmentType happens before the try and
            /// reaches the caller directly, while a parse failure is caught and rethrown.
            /// </summary>
            public EquipmentType(int equipmenttypeID)
            {
                string JSON = getEquipmentType(equipmenttypeID);
                try
                {
                    JObject values = JObject.Parse(JSON);
                    // Each read passes the EquipmentType section key together with the field name,
                    // so the reply must carry that wrapper.
                    id = getJSONObjectInt(values, @"EquipmentType", @"id");
                    external_ref = getJSONObjectString(values, @"EquipmentType", @"external_ref");
                    title = getJSONObjectString(values, @"EquipmentType", @"title");
                    status = getJSONObjectInt(values, @"EquipmentType", @"status");
                    created = getJSONObjectDateTime(values, @"EquipmentType", @"created");

                    // Must come after the id read, because getAttributes requests the list for
                    // this.id; with id still 0 it would ask for the attributes of type 0.
                    equipmentAttributes = getAttributes();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Same as the id constructor but looked up by external reference; the attribute list
            /// is still fetched by the id parsed from the reply, not by extref.
            /// </summary>
            public EquipmentType(string extref)
            {
                string JSON = getEquipmentType(extref);
                try
                {
                    JObject values = JObject.Parse(JSON);
                    id = getJSONObjectInt(values, @"EquipmentType", @"id");
                    external_ref = getJSONObjectString(values, @"EquipmentType", @"external_ref");
                    title = getJSONObjectString(values, @"EquipmentType", @"title");
                    status = getJSONObjectInt(values, @"EquipmentType", @"status");
                    created = getJSONObjectDateTime(values, @"EquipmentType", @"created");

                    equipmentAttributes = getAttributes();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            // Saves the Equipment Type.  If it is a new type (no id) then one will be created
            // and assigned to this obkect, otherwise the equipment type will be updated on
            // the server.
            // Returns the id of the equipment type that was saved.
            // If there are any errors then a ValidationFailureException is thrown.
            public int Save()
            {
                // New objects (id 0) post to the collection path and existing ones to their own
                // path: id 0 gives getAPIPath()+"/equipmenttypes", and id 42 gives
                // "/equipmenttype/42".
                string url = getAPIPath() + (id == 0 ? "/equipmenttypes" : "/equipmenttype/" + id);
                // PostRequest sits outside the try, so its own failures reach the caller directly.
                string result = PostRequest(url, this.asJSON());
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Success"] != null)
                    {
                        // Only a new object takes the server id. Convert.ToInt32 of a missing id
                        // (a null string) yields 0, which leaves the object still new.
                        if (id == 0) id = Convert.ToInt32((string)json["id"]);
                    }

                    // Checked after Success, so a reply carrying both keys still sets the id
                    // before throwing.
                    if (json["Error"] != null)
                    {
                        throw new CalneVik.ValidationFailureException(validationMessage(json));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return id;
            }

            // Returns a JSON representation of the object
            public string asJSON()
            {
                // Only the scalar fields are sent and equipmentAttributes is not, so attributes
                // change only through AddEquipmentAttribute, RemoveEquipmentAttribute or
                // copyQuestionsAndAttributesFrom.
                JObject jsonObj = new JObject(
                    new JProperty(@"EquipmentType",
                        new JObject(
                            new JProperty("id", id),
                            new JProperty("external_ref", external_ref),
                            new JProperty("title", title),
                            new JProperty("status", status),
                            new JProperty("created", created)
                        )));

                return jsonObj.ToString();
            }

            /// <summary>
            /// Expects the reply to be a top-level JSON array of attribute objects; an empty array
            /// gives an empty list, and a non-object element fails the cast. Each element goes
            /// whole to the EquipmentAttribute(JObject) constructor, so no further request is made
            /// per attribute.
            /// </summary>
            public List<EquipmentAttribute> getAttributes()
            {
                List<EquipmentAttribute> attributeList = new List<EquipmentAttribute>();
                string JSON = getEquipmentTypeAttributesData(this.id);
                JArray jsonAttributes = JArray.Parse(JSON);
                int numAttributes = jsonAttributes.Count;
                for (int attributeIndex = 0; attributeIndex < numAttributes; attributeIndex++)
                {
                    JObject anAttribute = (JObject)jsonAttributes[attributeIndex];
                    EquipmentAttribute newEquipmentAttribute = new EquipmentAttribute(anAttribute);
                    attributeList.Add(newEquipmentAttribute);
                }

                return attributeList;
            }

            /// <summary>
            /// Unlike getAttributes, the reply is an object with the array under
            /// EquipmentTypeQuestion, and only each element's id is used. Every question is then
            /// fetched again through EquipmentTypeQuestion(int), so n questions cost n+1 requests.
            /// A reply without that key makes the cast yield null, and Count then throws.
            /// </summary>
            public List<EquipmentTypeQuestion> getEquipmentTypeQuestions()
            {
                List<EquipmentTypeQuestion> questionList = new List<EquipmentTypeQuestion>();
                string JSON = CalneVik.getEquipmentTypeQuestions(this.id);
                JObject jsonResult = JObject.Parse(JSON);
                JArray jsonQuestions = (JArray)(jsonResult["EquipmentTypeQuestion"]);
                int numQuestions = jsonQuestions.Count;
                for (int questionIndex = 0; questionIndex < numQuestions; questionIndex++)
                {
                    JObject aQuestion = (JObject)jsonQuestions[questionIndex];
                    int questionID = getJSONObjectInt(aQuestion, @"", "id");
                    EquipmentTypeQuestion newQuestion = new EquipmentTypeQuestion(questionID);
                    questionList.Add(newQuestion);
                }

                return questionList;
            }

            /// <summary>
            /// Asks the server to copy another type's questions and attributes onto this one. Both
            /// ids travel in the URL, e.g. id 4 copying from 9 posts to /equipmenttype/4/copy/9,
            /// and the body is a fixed string. Returns true or throws.
            /// </summary>
            public bool copyQuestionsAndAttributesFrom(int copy_from_id)
            {
                string url = getAPIPath() + "/equipmenttype/" + id + "/copy/" + copy_from_id;
                string result = PostRequest(url, "xx");
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Error"] != null)
                    {
                        throw new CalneVik.ValidationFailureException(validationMessage(json));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

                // Reached only when the reply had no Error; reloads the list so it includes the
                // copied attributes. Questions are not held on the object, so nothing else needs
                // reloading.
                equipmentAttributes = getAttributes();
                return true;
            }

            /// <summary>
            /// Links an attribute to this type by posting the link object. On Success the server id
            /// is written back into the argument and returned; without Success it returns whatever
            /// id the argument already had.
            /// </summary>
            public int AddEquipmentAttribute(EquipmentTypesEquipmentAttribute newEquipmentTypesEquipmentAttribute)
            {
                string url = getAPIPath() + "/equipmenttype/" + id + "/equipmentattributes";
                string result = PostRequest(url, newEquipmentTypesEquipmentAttribute.asJSON());
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Success"] != null)
                    {
                        newEquipmentTypesEquipmentAttribute.id = Convert.ToInt32((string)json["id"]);
                    }

                    if (json["Error"] != null)
                    {
                        throw new CalneVik.ValidationFailureException(validationMessage(json));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return newEquipmentTypesEquipmentAttribute.id;
            }

            /// <summary>
            /// Success gives true, Error throws, and a reply with neither key gives false.
            /// </summary>
            public bool RemoveEquipmentAttribute(int equipment_attribute_id)
            {
                string url = getAPIPath() + "/equipmenttype/" + id + "/equipmentattributes/" + equipment_attribute_id;
                string result = DeleteRequest(url, null);
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Success"] != null)
                    {
                        return true;
                    }

                    if (json["Error"] != null)
                    {
                        // Compares the raw response text, not the parsed JSON, so only an exact
                        // textual match becomes a not-found exception; any other Error reply
                        // becomes a ValidationFailureException.
                        if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Equipment Attribute ID " + equipment_attribute_id + " Not Found");
                        throw new MiroVio.CalneVik.ValidationFailureException(validationMessage(json));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return false;
            }

            /// <summary>
            /// Follows the AddEquipmentAttribute pattern: the question's id is set from a Success
            /// reply and returned. The question's own equipment_type_id is sent as it stands, while
            /// the URL carries this type's id.
            /// </summary>
            public int AddEquipmentTypeQuestion(EquipmentTypeQuestion newEquipmentTypeQuestion)
            {
                string url = getAPIPath() + "/equipmenttype/" + id + "/equipmenttypequestions";
                string result = PostRequest(url, newEquipmentTypeQuestion.asJSON());
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Success"] != null)
                    {
                        newEquipmentTypeQuestion.id = Convert.ToInt32((string)json["id"]);
                    }

                    if (json["Error"] != null)
                    {
                        throw new CalneVik.ValidationFailureException(validationMessage(json));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return newEquipmentTypeQuestion.id;
            }

        }

        /// <summary>
        /// Question record whose scalars live under an EquipmentTypeQuestion wrapper, while its
        /// lists (options, longtexts, codes, reasons, triggerRA) sit beside that wrapper at the
        /// outer level, both when read and when written.
        /// </summary>
        public class EquipmentTypeQuestion
        {
            // Properties -------------------------
            public int id { get; set; }
            public string field_name { get; set; }
            public string field_type { get; set; }
            public string cake_params { get; set; }
            public int equipment_type_id { get; set; }
            public int job_type_id { get; set; }
            int status { get; set; }
            public bool required { get; set; }
            public int order { get; set; }
            public bool extended_info { get; set; }
            public string default_answer { get; set; }
            public bool show_in_history { get; set; }
            public bool remember_answer { get; set; }
            public string external_ref { get; set; }
            public int question_type_id { get; set; }
            public List<string> options { get; set; }
            public List<string> longtexts { get; set; }
            public List<string> codes { get; set; }
            public List<string> reasons { get; set; }
            /// <summary>
            /// When the reply gives triggerRA in array form, the array positions become the keys.
            /// </summary>
            public Dictionary<string, string> triggerRA { get; set; }

            /// <summary>
            /// Gives every string "" and every list an empty instance, so asJSON on a fresh
            /// question writes no nulls.
            /// </summary>
            public EquipmentTypeQuestion()
            {
                this.id = 0;
                this.field_name = "";
                this.field_type = "";
                this.cake_params = "";
                this.equipment_type_id = 0;
                this.job_type_id = 0;
                this.status = 0;
                this.required = false;
                this.order = 0;
                this.extended_info = false;
                this.default_answer = "";
                this.show_in_history = false;
                this.remember_answer = false;
                this.external_ref = "";
                this.question_type_id = 0;
                options = new List<string>();
                codes = new List<string>();
                longtexts = new List<string>();
                reasons = new List<string>();
                triggerRA = new Dictionary<string, string>();
            }

            /// <summary>
            /// Fetches one question by id and parses it. The reply must already carry the
            /// EquipmentTypeQuestion wrapper, because this path does not add it the way the JObject
            /// constructor does.
            /// </summary>
            public EquipmentTypeQuestion(int EquipmentTypeQuestionID)
            {
                string JSON = getEquipmentTypeQuestion(EquipmentTypeQuestionID);
                try
                {
                    JObject values = JObject.Parse(JSON);
                    this.assignJSON(values);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Accepts both a wrapped {"EquipmentTypeQuestion": {...}} object and the bare inner
            /// object. Bare input is wrapped so that assignJSON can always read under that key, and
            /// its fields are kept at the outer level too, where the arrays, such as options, are
            /// read.
            /// </summary>
            public EquipmentTypeQuestion(JObject values)
            {
                try
                {
                    if (values["EquipmentTypeQuestion"] == null)
                    {
                        // For example, {"id":5,"options":["a"]} becomes
                        // {"EquipmentTypeQuestion":{"id":5,"options":["a"]},"id":5,"options":["a"]}.
                        values = new JObject(new JProperty("EquipmentTypeQuestion", values), values.Properties());
                    }
                    this.assignJSON(values);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Scalars are read under the EquipmentTypeQuestion key and lists from the top level of
            /// values. Lists are appended to; both callers are constructors working on a new
            /// instance, so the lists start empty.
            /// </summary>
            private void assignJSON(JObject values)
            {
                id = getJSONObjectInt(values, @"EquipmentTypeQuestion", @"id");
                field_name = getJSONObjectString(values, @"EquipmentTypeQuestion", @"field_name");
                field_type = getJSONObjectString(values, @"EquipmentTypeQuestion", @"field_type");
                cake_params = getJSONObjectString(values, @"EquipmentTypeQuestion", @"cake_params");
                equipment_type_id = getJSONObjectInt(values, @"EquipmentTypeQuestion", @"equipment_type_id");
                job_type_id = getJSONObjectInt(values, @"EquipmentTypeQuestion", @"job_type_id");
                status = getJSONObjectInt(values, @"EquipmentTypeQuestion", @"status");
                status = getJSONObjectInt(values, @"EquipmentTypeQuestion", @"status");
                // A flag is true only for the value 1, and any other value gives false. This
                // matches asJSON, which writes "1" or "0".
                required = (getJSONObjectInt(values, @"EquipmentTypeQuestion", @"required") == 1);
                order = getJSONObjectInt(values, @"EquipmentTypeQuestion", @"order");
                extended_info = (getJSONObjectInt(values, @"EquipmentTypeQuestion", @"extended_info") == 1);
                default_answer = getJSONObjectString(values, @"EquipmentTypeQuestion", @"default_answer");
                show_in_history = (getJSONObjectInt(values, @"EquipmentTypeQuestion", @"show_in_history") == 1);
                remember_answer = (getJSONObjectInt(values, @"EquipmentTypeQuestion", @"remember_answer") == 1);
                external_ref = getJSONObjectString(values, @"EquipmentTypeQuestion", @"external_ref");
                question_type_id = getJSONObjectInt(values, @"EquipmentTypeQuestion", @"question_type_id");

                // Probably due to the dynamic JSON serializer of the calling code we don't know if the variable allocation
                // is made or not, and we can't do an allocation if there is existing code and extra stuff dynamically it seems.
                if (options == null) options = new List<string>();
                if (codes == null) codes = new List<string>();
                if (longtexts == null) longtexts = new List<string>();
                if (reasons == null) reasons = new List<string>();
                if (triggerRA == null) triggerRA = new Dictionary<string, string>();

                // ***
                // Extract the Data from the JSON structure
                // ***

                // Get the "options" array and convert it to a List<string>
                if (values["options"] != null)
                {
                    // answers is a fallback. An empty options array is replaced by answers when
                    // answers has entries, e.g. options [] and answers ["Yes","No"] give options
                    // Yes, No; if both are empty the list stays empty.
                    JArray optionsData = (JArray)(values["options"]);
                    if (optionsData.Count == 0)
                    {
                        if (values["answers"] != null)
                        {
                            JArray answerData = (JArray)(values["answers"]);
                            if (answerData.Count > 0) optionsData = answerData;
                        }
                    }
                    for (int index = 0; index < optionsData.Count; index++)
                    {
                        // ToString on a string token gives its text without quotes; an object or
                        // array element would be added as its JSON text.
                        options.Add(optionsData[index].ToString());
                    }
                } else if (values["answers"] != null)
                {
                    // With no options key at all, answers is used as it is, even when empty.
                    JArray answerData = (JArray)(values["answers"]);
                    for (int index = 0; index < answerData.Count; index++)
                    {
                        options.Add(answerData[index].ToString());
                    }

                }

                // Get the "longtexts" array
                if (values["longtexts"] != null)
                {
                    JArray longTextData = (JArray)(values["longtexts"]);
                    for (int index = 0; index < longTextData.Count; index++)
                    {
                        longtexts.Add(longTextData[index].ToString());
                    }
                }

                // Get the "codes" array
                if (values["codes"] != null)
                {
                    JArray codesData = (JArray)(values["codes"]);
                    for (int index = 0; index < codesData.Count; index++)
                    {
                        codes.Add(codesData[index].ToString());
                    }
                }

                // Get the "reasons" array
                if (values["reasons"] != null)
                {
                    JArray reasonsData = (JArray)(values["reasons"]);
                    for (int index = 0; index < reasonsData.Count; index++)
                    {
                        reasons.Add(reasonsData[index].ToString());
                    }
                }

                // Get the "triggerRA" array.  It may be in an array form or in an object form (dictionary)
                if (values["triggerRA"] != null)
                {
                    // The object form keeps its own keys, e.g. {"a":"x"} gives a → x. The array
                    // form uses positions, so ["x","y"] gives 0 → x and 1 → y.
                    if (values["triggerRA"] is JObject)
                    {
                        JObject triggerRAData = (JObject)(values["triggerRA"]);
                        foreach (KeyValuePair<string, JToken> keyValuePair in triggerRAData)
                        {
                            triggerRA.Add(keyValuePair.Key, keyValuePair.Value.ToString());
                        }
                    } else
                    {
                        JArray triggerRAData = (JArray)(values["triggerRA"]);
                        for (int index = 0; index < triggerRAData.Count; index++)
                        {
                            triggerRA.Add(index.ToString(), triggerRAData[index].ToString());
                        }
                    }       
                }
            }

            /// <summary>
            /// Always posts to the single-item path, including id 0. An Error reply throws a
            /// ValidationFailureException; a failed parse returns -1 instead of throwing and leaves
            /// the id as it was, and callers have to check for that.
            /// </summary>
            public int Save()
            {
                string url = getAPIPath() + "/equipmenttypequestion/" + id;
                string result = PostRequest(url, this.asJSON());
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Success"] != null)
                    {
                        // A new question takes the server id; an existing one keeps its id
                        // whatever the reply holds.
                        if (id == 0) id = Convert.ToInt32((string)json["id"]);
                    }

                    if (json["Error"] != null)
                    {
                        throw new CalneVik.ValidationFailureException(validationMessage(json));
                    }
                }
                catch (Exception e)
                {
                    if (e is CalneVik.ValidationFailureException) throw;
                    return -1;
                }
                return id;
            }

            public string asJSON()
            {
                // Mirrors the layout assignJSON reads: scalars go under the wrapper, and the lists
                // are added beside it afterwards.
                JObject jsonObj = new JObject(
					new JProperty(@"EquipmentTypeQuestion",
						new JObject(
							new JProperty("id", id),
							new JProperty("field_name", field_name),
							new JProperty("field_type", field_type),
							new JProperty("cake_params", cake_params),
                            new JProperty("equipment_type_id", equipment_type_id),
							new JProperty("job_type_id", job_type_id),
							new JProperty("status", status),
							new JProperty("required", required ? "1" : "0"),
							new JProperty("order", order),
							new JProperty("extended_info", extended_info ? "1" : "0"),
							new JProperty("default_answer", default_answer),
							new JProperty("show_in_history", show_in_history ? "1" : "0"),
							new JProperty("remember_answer", remember_answer ? "1" : "0"),
							new JProperty("external_ref", external_ref),
                            new JProperty("question_type_id", question_type_id)
                        ))
				);

                // Lists go at the top level, not inside the wrapper. answers is never written, so
                // anything read from it goes back out as options.
                jsonObj.Add(new JProperty("options", this.options));
                jsonObj.Add(new JProperty("reasons", this.reasons));

                // triggerRA is always written as an object, so one read in array form, ["x","y"],
                // is sent back as {"0":"x","1":"y"}.
                JObject jsonTriggerRA = new JObject();
                foreach (KeyValuePair<string, string> reason in this.triggerRA)
                {
                    jsonTriggerRA.Add(new JProperty(reason.Key, reason.Value));
                }

                jsonObj.Add("triggerRA", jsonTriggerRA);

                jsonObj.Add(new JProperty("codes", this.codes));
                jsonObj.Add(new JProperty("longtexts", this.longtexts));

                return jsonObj.ToString();
            }
        }

        public partial class EquipmentAttribute
        {
            // Properties -------------------------
            public int id { get; set; }
            public string external_ref { get; set; }
            public string field_name { get; set; }
            public string field_type { get; set; }
            bool required { get; set; }
            bool multiple_lines { get; set; }
            bool read_only { get; set; }
            public string cake_params { get; set; }
            int status { get; set; }
            public DateTime created { get; set; }
            public DateTime modified { get; set; }
            bool show_on_checklist { get; set; }
            public List<string> options { get; set; }

            // Constructors -----------------------
            public EquipmentAttribute()
            {
                // Only options is initialised; the other reference fields stay null until set.
                this.options = new List<string>();
            }

            /// <summary>
            /// Fetches one attribute by id and parses it through the string overload of assignJSON.
            /// </summary>
            public EquipmentAttribute(int equipmentattributeID)
            {
                string JSON = getEquipmentAttribute(equipmentattributeID);
                try
                {
                    assignJSON(JSON);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// EquipmentType.getAttributes calls this for each array element, so no request is made
            /// here.
            /// </summary>
            public EquipmentAttribute(JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }


            /// <summary>
            /// Parses the text and hands the object to the JObject overload, which does the field
            /// mapping.
            /// </summary>
            private void assignJSON(string JSON)
            {
                JObject values = JObject.Parse(JSON);
                assignJSON(values);
            }

        }


    }
}
