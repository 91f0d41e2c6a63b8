/*
 * Gives the nested JobType class its JSON form, its checks and its calls to the job type REST
 * endpoints, and defines EquipmentJobTaskAnswer, JobTaskValue, Answer and PersonnelDetail, which
 * read and write their own JSON. JobType's calls all follow one pattern: build a path from
 * getAPIPath() and the current id, send asJSON() or another body through PostRequest, GetRequest
 * or DeleteRequest, parse the reply, and act on a "Success" or "Error" key. Most of them put a
 * path-only id into the URL, so an unsaved job type (id 0) has to be saved first;
 * CreateDefaultWorkflows and CopyWorkflows enforce this. Answer turns stored question and answer
 * strings into readable text. PersonnelDetail loads from JSON and then fetches its routes with a
 * second request keyed on the id it just read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;

namespace MiroVio

{
    /// <summary>
    /// This library allows you interact with the JSON based REST web services of the MiroVio Management application.
    /// </summary>
    public partial class CalneVik
    {
        /// <summary>
        /// Utility class to get data pertaining to a job type, set update/save job types.
        /// </summary>
        public partial class JobType
        {
            /// <summary>
            /// Builds the request body for Save, the workflow calls and the secondary job type
            /// calls. Every field is written, wrapped as {"JobType": {...}}.
            /// </summary>
            public string asJSON()
            {
                // Field values go in as they stand, so an unset string is written as a JSON null
                // rather than being left out.
                JObject jobType = new JObject(
                   new JProperty("id", id),
                   new JProperty("external_ref", external_ref),
                   new JProperty("name", name),
                   new JProperty("code", code),
                   new JProperty("bg_colour", bg_colour),
                   new JProperty("colour", colour),
                   new JProperty("status", status),
                   new JProperty("disable_accept_option", disable_accept_option),
                   new JProperty("disable_reject_option", disable_reject_option),
                   new JProperty("equipment_mandatory", equipment_mandatory),
                   new JProperty("hide_checked_equipment", hide_checked_equipment),
                   new JProperty("enable_parts_to_fit", enable_parts_to_fit),
                   new JProperty("mobile_site_history_pdf", mobile_site_history_pdf),
                   new JProperty("auto_invoice", auto_invoice),
                   new JProperty("min_photos", min_photos),
                   new JProperty("can_create_on_mobile", can_create_on_mobile),
                   new JProperty("disable_notifications_on_mobile", disable_notifications_on_mobile),
                   new JProperty("default_timesheet_rate_id", default_timesheet_rate_id),
                   new JProperty("default_travel_timesheet_rate_id", default_travel_timesheet_rate_id)
                       );

                //Create JSON array of requested parameters.
                JObject json = new JObject(new JProperty("JobType", jobType));

                // Serialised with Json.NET's default indented formatting.
                return json.ToString();
            }
            /// <summary>
            /// Gathers every failed rule before throwing, so the caller sees all problems at once.
            /// It never returns false; any failure throws.
            /// </summary>
            public bool Validate()
            {
                // Each message is added with a leading newline, and the first newline is cut off
                // before throwing.
                string results = "";

                // Null and empty names are both treated as blank.
                if (name == string.Empty || name == null)
                    results = "\nName cannot be blank";
                // With a null code this check adds its message, and the length check below is
                // skipped by its own null test.
                if (code == string.Empty || code == null)
                    results += "\nCode cannot be blank";
                // Example: name "" and code "ABCD" give "Name cannot be blank\nCode is too long.
                // Max length is 3 characters." once the leading newline is removed.
                if (code != null && code.Length > 3)
                    results += "\nCode is too long. Max length is 3 characters.";

                // Substring(1) removes the newline in front of the first message.
                if (results != "")
                    throw new ValidationFailureException(results.Substring(1));

                // Only reached when results is still empty.
                return true;

            }
            /// <summary>
            /// This function saves or updates the current object.
            /// Check the results of this function to be sure data is saved.
            /// Throws ValidationFailureException in the event of a failure.
            /// </summary>
            public int Save()
            {
                //Build URI
                string requestString = getAPIPath() + (id == 0 ? "/jobtypes" : "/jobtype/" + id.ToString());
                // An id of 0 posts to the "/jobtypes" collection path; any other id posts to
                // "/jobtype/{id}".
                string json = PostRequest(requestString, asJSON());
                // The reply is inspected for the "Success" and "Error" keys; a reply with neither
                // leaves id as it was.
                try
                {
                    // A reply that is not a JSON object makes JObject.Parse throw, and that
                    // exception is passed on by the catch below.
                    JObject data = JObject.Parse(json);
                    // A successful reply only changes this object when it was new.
                    if (data["Success"] != null) //Successful
                    {
                        // Only a new record takes its id from the reply, which lets later calls
                        // build "/jobtype/{id}" paths. An existing id is kept even if the reply
                        // carries one.
                        if (id == 0) id = Convert.ToInt32((string)data["id"]);                     
                    }
                    // Checked separately from "Success", so a reply carrying both still throws.
                    if (data["Error"] != null) //Failed validation
                    {
                        // validationMessage builds the exception text from the reply.
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    // Passes parse and validation failures on to the caller.
                    throw ex;
                }
                // Returns the id after any update: the new one for a first save, or the unchanged
                // one otherwise.
                return id;
            }
            /// <summary>
            /// This function creates the default workflows for the defined job type id. By default, the job type created through the API has not workflows.
            /// Throws ValidationFailureException in the event of a failure.
            /// </summary>
            public bool CreateDefaultWorkflows()
            {
                // The server path needs a real id, so a job type that has not been saved is
                // rejected before any request is sent.
                if (id == 0) throw new ValidationFailureException("This can only be run on an existing job type. Save this job type first then try again.");

                //Build URI
                string requestString = getAPIPath() + "/jobtype/" + id.ToString() + "/createdefaultworkflows";
                // The whole job type is sent as the body even though the path already names it.
                string json = PostRequest(requestString, asJSON());
                // A "Success" key returns true at once, so an "Error" in the same reply is ignored
                // here.
                try
                {
                    // Parse failures fall through to the catch and are passed on.
                    JObject data = JObject.Parse(json);
                    // Success is judged only by the key being present, whatever its value.
                    if (data["Success"] != null) //Successful
                    {

                        // Returns as soon as success is seen.
                        return true;
                    }
                    // Only reached when "Success" is missing.
                    if (data["Error"] != null) //Failed validation
                    {
                        // Raised when the server reports a validation error.
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
                // A reply with neither key still counts as success.
                return true; //All else failes, carry on.    
            }
            /// <summary>
            /// This function copies the workflows of the specific "from job type id" to the current job type id.
            /// Throws ValidationFailureException in the event of a failure.
            /// </summary>
            /// <param name="from_JobTypeID">The ID of the job type you wish to copy the workflows from.</param>
            public bool CopyWorkflows(int from_JobTypeID)
            {
                // Same guard as CreateDefaultWorkflows: the target job type must already have an
                // id.
                if (id == 0) throw new ValidationFailureException("This can only be run on an existing job type. Save this job type first then try again.");

                //Build URI
                string requestString = getAPIPath() + "/jobtype/" + id.ToString() + "/copyworkflow/" + from_JobTypeID.ToString();
                // The path carries both ids: this job type is the target and from_JobTypeID is the
                // source. The body is this job type's JSON.
                string json = PostRequest(requestString, asJSON());
                // Handles the reply the same way as CreateDefaultWorkflows.
                try
                {
                    // The reply has to be a JSON object, or Parse throws.
                    JObject data = JObject.Parse(json);
                    // Success wins over any "Error" key in the same reply.
                    if (data["Success"] != null) //Successful
                    {

                        // Returns as soon as success is seen.
                        return true;
                    }
                    // Only reached when "Success" is missing.
                    if (data["Error"] != null) //Failed validation
                    {
                        // Raised when the server reports a validation error.
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
                // A reply with neither key is treated as success.
                return true; //All else failes, carry on.   
            }
            /// <summary>
            /// This function returns a list of [Workflow] objects for the selected jobtype.
            /// </summary>
            public List<Workflow> getWorkflows()
            {
                // Takes the workflows from a reply object whose "Workflow" key holds an array, and
                // builds one Workflow per element.
                List<Workflow> wfList = new List<Workflow>();
                // Uses the current id, so an unsaved job type sends 0.
                string json = getJobTypeWorkflows(this.id);
                // Unlike the question lists below, this reply is an object, not a bare array.
                JObject data = JObject.Parse(json);
                // When the reply has no "Workflow" key the cast gives null, and reading Count on
                // the next line throws NullReferenceException.
                JArray Workflows = (JArray)data["Workflow"];
                // An empty array gives an empty list.
                int count = Workflows.Count;
                for (int i = 0; i < count; i++)
                {
                    // Each element has to be a JSON object, or the cast throws.
                    JObject wfJSON = (JObject)Workflows[i];
                    // Wraps each element as {"Workflow": {...}} before passing it to the Workflow
                    // constructor.
                    JObject wf_newJSON = new JObject(
                        new JProperty("Workflow", wfJSON));
                    // Each element becomes its own Workflow.
                    Workflow wf = new Workflow(wf_newJSON);
                    // List order follows the order of the reply array.
                    wfList.Add(wf);
                }

                // Returns the list, empty when the reply array was empty.
                return wfList;
            }
            /// <summary>
            /// This function returns a list of [JobQuestion] objects for the selected jobtype.
            /// </summary>
            public List<JobQuestion> getJobTypeQuestions()
            {
                // Builds JobQuestion objects from a reply whose top level is an array.
                List<JobQuestion> jqList = new List<JobQuestion>();
                // Uses the current id, so an unsaved job type sends 0.
                string json = getJobTypeQuestionList(this.id);
                // A reply that is an object instead of an array makes JArray.Parse throw.
                JArray Questions = JArray.Parse(json);
                // An empty array gives an empty list.
                int count = Questions.Count;
                for (int i = 0; i < count; i++)
                {
                    // Each element has to be a JSON object, or the cast throws.
                    JObject jqJSON = (JObject)Questions[i];
                    // Wraps each element as {"JobQuestion": {...}} before it reaches the
                    // JobQuestion constructor.
                    JObject jq_newJSON = new JObject(
                        new JProperty("JobQuestion", jqJSON));
                    // Each element becomes its own JobQuestion.
                    JobQuestion jq = new JobQuestion(jq_newJSON);
                    // List order follows the reply.
                    jqList.Add(jq);
                }

                // Returns the list, empty when the reply array was empty.
                return jqList;
            }
            /// <summary>
            /// This function returns a list of [JobScheduleQuestion] objects for the selected jobtype.
            /// </summary>
            public List<JobScheduleQuestion> getJobTypeScheduleQuestions()
            {
                // Same pattern as getJobTypeQuestions, but for JobScheduleQuestion objects.
                List<JobScheduleQuestion> jqList = new List<JobScheduleQuestion>();
                // The list comes from getJobTypePostQuestionList, not from a schedule-named call.
                string json = getJobTypePostQuestionList(this.id);
                // The reply has to be a top-level array, or JArray.Parse throws.
                JArray Questions = JArray.Parse(json);
                // An empty array gives an empty list.
                int count = Questions.Count;
                for (int i = 0; i < count; i++)
                {
                    // Each element has to be a JSON object, or the cast throws.
                    JObject jqJSON = (JObject)Questions[i];
                    // Wraps each element as {"JobScheduleQuestion": {...}}.
                    JObject jq_newJSON = new JObject(
                        new JProperty("JobScheduleQuestion", jqJSON));
                    // Each element becomes its own JobScheduleQuestion.
                    JobScheduleQuestion jq = new JobScheduleQuestion(jq_newJSON);
                    // List order follows the reply.
                    jqList.Add(jq);
                }

                // Returns the list, empty when the reply array was empty.
                return jqList;
            }
            /// <summary>
            /// This function creates a a job type question. Used for new job creation only. This does not manage the job type workflows (WorkflowDefaultQuestion Table).
            /// Provide the JobQuestion class as per the API specification. Check this query is successful by checking the returned ID is above 0.
            /// </summary>
            public int AddJobTypeQuestion(JobQuestion newJobQuestion)
            {
                //Build URI
                string requestString = getAPIPath() + "/jobtype/" + id.ToString() + "/questionlist";
                // The body is the question's own JSON; this job type's id only appears in the
                // path.
                string json = PostRequest(requestString, newJobQuestion.asJSON());
                // The reply decides whether the new id is stored on the question.
                try
                {
                    // The reply has to be a JSON object, or Parse throws.
                    JObject data = JObject.Parse(json);
                    // On success the caller's JobQuestion object is changed in place.
                    if (data["Success"] != null) //Successful
                    {
                        // Writes the new id onto the question passed in, so the caller's object
                        // and the return value agree.
                        newJobQuestion.id = Convert.ToInt32((string)data["id"]);
                    }
                    // Checked after "Success", so a reply with both sets the id and still throws.
                    if (data["Error"] != null) //Failed validation
                    {
                        // Raised when the server reports a validation error.
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
                // Without a "Success" key this is whatever id the question already had, which is
                // why callers test for a value above 0.
                return newJobQuestion.id;
            }
            /// <summary>
            /// This function creates a a job type complete question. Used for new job creation only. This does not manage the job type workflows (WorkflowDefaultQuestion Table).
            /// Provide the JobQuestion class as per the API specification. Check this query is successful by checking the returned ID is above 0.
            /// </summary>
            public int AddJobTypeScheduleQuestion(JobScheduleQuestion newJobScheduleQuestion)
            {
                //Build URI
                string requestString = getAPIPath() + "/jobtype/" + id.ToString() + "/schedulequestionlist";
                // Same flow as AddJobTypeQuestion, posted to the "schedulequestionlist" path.
                string json = PostRequest(requestString, newJobScheduleQuestion.asJSON());
                // The reply decides whether the new id is stored on the question.
                try
                {
                    // The reply has to be a JSON object, or Parse throws.
                    JObject data = JObject.Parse(json);
                    // On success the caller's JobScheduleQuestion object is changed in place.
                    if (data["Success"] != null) //Successful
                    {
                        // The new id is written back onto the object passed in.
                        newJobScheduleQuestion.id = Convert.ToInt32((string)data["id"]);
                    }
                    // A reply with both keys sets the id and then throws.
                    if (data["Error"] != null) //Failed validation
                    {
                        // Raised when the server reports a validation error.
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
                // Returns the question's id, unchanged unless the reply had "Success".
                return newJobScheduleQuestion.id;
            }
            /// <summary>
            /// Returns a list of JobType objects. If there are no sub types an empty list is returned.
            /// </summary>
            public List<JobType> GetSubJobTypes()
            {
                //Build URI
                string requestString = getAPIPath() + "/jobtype/" + id.ToString() + "/secondaryjobtypes";
                // A plain GET with no body; the reply is expected to be a JSON array.
                string json = GetRequest(requestString);
                // Created before the try, so an empty reply array returns this empty list.
                List<JobType> output = new List<JobType>();
                // Parse and cast failures are passed on through the catch.
                try
                {
                    // A reply that is not an array makes JArray.Parse throw.
                    JArray data = JArray.Parse(json);
                    // Walks the reply array in order.
                    foreach (JToken jt in data)
                    {
                        // Each element is passed straight to the JobType(JObject) constructor,
                        // without the wrapper key that getWorkflows adds.
                        output.Add(new JobType((JObject)jt));
                    }

                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
                // Returns the sub types in reply order.
                return output;
            }
            /// <summary>
            /// Adds a secondary job type to the current job type.
            /// Throws ValidationFailureException, RallatiaObjectNotFoundException in the event of a failure.
            /// </summary>
            public bool AddSecondaryJobType(JobType jobTypeToAdd)
            {
                //Build URI
                string requestString = getAPIPath() + "/jobtype/" + id.ToString() + "/secondaryjobtypes/" + jobTypeToAdd.id;
                // The secondary type's id is in the path and its full JSON is posted as the body.
                string json = PostRequest(requestString, jobTypeToAdd.asJSON());
                // The reply decides between true, an exception and false.
                try
                {
                    // The reply has to be a JSON object, or Parse throws.
                    JObject data = JObject.Parse(json);
                    // Success returns at once, so an "Error" in the same reply is ignored.
                    if (data["Success"] != null) //Successful
                    {
                        // Returns as soon as success is seen.
                        return true;
                    }
                    // Only reached when "Success" is missing.
                    if (data["Error"] != null) //Failed validation
                    {
                        // Raised when the server reports a validation error.
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
                // Unlike the workflow calls, a reply with neither key returns false here.
                return false;
            }
            /// <summary>
            /// Removes a secondary job type from the current job type.
            /// Throws ValidationFailureException, RallatiaObjectNotFoundException in the event of a failure.
            /// </summary>
            public bool RemoveSecondaryJobType(JobType jobTypeToRemove)
            {
                //Build URI
                string requestString = getAPIPath() + "/jobtype/" + id.ToString() + "/secondaryjobtypes/" + jobTypeToRemove.id;
                // Sent with DeleteRequest and carries the removed type's JSON as a body as well as
                // its id in the path.
                string json = DeleteRequest(requestString, jobTypeToRemove.asJSON());
                // The reply is handled the same way as in AddSecondaryJobType.
                try
                {
                    // The reply has to be a JSON object, or Parse throws.
                    JObject data = JObject.Parse(json);
                    // Success returns at once, so an "Error" in the same reply is ignored.
                    if (data["Success"] != null) //Successful
                    {
                        // Returns as soon as success is seen.
                        return true;
                    }
                    // Only reached when "Success" is missing.
                    if (data["Error"] != null) //Failed validation
                    {
                        // Raised when the server reports a validation error.
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
                // A reply with neither key returns false.
                return false;
            }

        }
        /// <summary>
        /// Utility class to aid retrivial and manipulation of the Equipment Job Task data.
        /// </summary>
        public class EquipmentJobTaskAnswer
        {
            /// <summary>
            /// Starts out as a new JobTask in either constructor, so it is not null after
            /// construction.
            /// </summary>
            public JobTask jobTask { get; set; }

            /// <summary>
            /// Built from the same source object as the other two parts.
            /// </summary>
            public EquipmentTask equipmentTask { get; set; }
            /// <summary>
            /// Holds the reading value; when parsed, it is read from the "JobTaskValue" section of
            /// the source.
            /// </summary>
            public JobTaskValue jobTaskValue { get; set; }
            
            /// <summary>
            /// Creates empty parts so callers can set values without null checks.
            /// </summary>
            public EquipmentJobTaskAnswer()
            {
                // The three parts are created independently of each other.
                jobTask = new JobTask();
                // Built with the parameterless EquipmentTask constructor.
                equipmentTask = new EquipmentTask();
                // A new JobTaskValue starts with order 0.
                jobTaskValue = new JobTaskValue();
            }
            /// <summary>
            /// The same combined object goes to all three constructors, so it has to carry each
            /// part's data under its own key.
            /// </summary>
            public EquipmentJobTaskAnswer(JObject equipmentJobTaskAnswer)
            {
                // Receives the whole combined object, not a sub-object.
                jobTask = new JobTask(equipmentJobTaskAnswer);
                // Receives the same combined object.
                equipmentTask = new EquipmentTask(equipmentJobTaskAnswer);
                // JobTaskValue reads its fields from this object's "JobTaskValue" key.
                jobTaskValue = new JobTaskValue(equipmentJobTaskAnswer);

            }

        } //EquipmentJobTaskAnswer
        /// <summary>
        /// Utility class to store retrieved equipment reading values
        /// </summary>
        public class JobTaskValue
        {
            /// <summary>
            /// Read from "JobTaskValue.id" when parsed.
            /// </summary>
            public int id { get; set; }
            /// <summary>
            /// Read from "JobTaskValue.job_task_id" when parsed.
            /// </summary>
            public int job_task_id { get; set; }
            /// <summary>
            /// Decimal, converted from a string when parsed.
            /// </summary>
            public decimal quantity { get; set; }
            /// <summary>
            /// Set to 0 by the parameterless constructor.
            /// </summary>
            public int order { get; set; }
            /// <summary>
            /// Only order is set explicitly; the other fields keep their default values.
            /// </summary>
            public JobTaskValue()
            {
                // Explicitly 0, the same as the int default.
                order = 0;
            }
            /// <summary>
            /// Expects the reading under a "JobTaskValue" key, in the same wrapper shape the other
            /// types use.
            /// </summary>
            public JobTaskValue(JObject values)
            {
                // All four fields are read from the same "JobTaskValue" section.
                id = getJSONObjectInt(values, "JobTaskValue", "id");
                // Read from the same section as id.
                job_task_id = getJSONObjectInt(values, "JobTaskValue", "job_task_id");
                // Quantity is read as a string and converted with Convert.ToDecimal, which parses
                // it using the current culture's number format.
                quantity = Convert.ToDecimal(getJSONObjectString(values, "JobTaskValue", "quantity"));
                // Read from the same section as the other fields.
                order = getJSONObjectInt(values, "JobTaskValue", "order");
            }
        }

        /// <summary>
        /// Utility class to help parse question answers.
        /// </summary>
        public class Answer
        {
            /// <summary>
            /// Plain data fields are set from the JSON object; the read-only properties further
            /// down are computed from them.
            /// </summary>
            public int id { get; set; }
            /// <summary>
            /// Holds the question text, then '|', then the options separated by '_'; option() and
            /// questionText depend on this layout.
            /// </summary>
            public string question { get; set; }
            /// <summary>
            /// Decides how option() and comment read answer.
            /// </summary>
            public string type { get; set; }
            /// <summary>
            /// Holds the raw answer string that result and comment read.
            /// </summary>
            public string answer { get; set; }
            /// <summary>
            /// Read from the "copiedFrom" key when parsed.
            /// </summary>
            public string copiedFrom { get; set; }
            /// <summary>
            /// Read from the "external_ref" key when parsed.
            /// </summary>
            public string external_ref { get; set; }
            /// <summary>
            /// -1 means no index was supplied.
            /// </summary>
            public int index { get; set; }
            /// <summary>
            /// An empty string rather than null when the JSON leaves it out.
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// An empty string rather than null when the JSON leaves it out.
            /// </summary>
            public string longtext { get; set; }

            /// <summary>
            /// The text before the first '|'; for "Colour?|Red_Green" it is "Colour?". A question
            /// with no '|' is returned whole.
            /// </summary>
            public string questionText
            {
                // Calls Split on question, so a null question throws.
                get
                {
                    // Split always returns at least one element, so index 0 never fails.
                    return question.Split('|')[0];
                }
            }
            /// <summary>
            /// Computed each time it is read from type, question and answer, so changing any of
            /// them changes the result.
            /// </summary>
            public string result
            {
                // Reads the current field values.
                get
                {
                    // Passes the three fields to the type-specific formatting below.
                    return option(type, question, answer);
                }
            }
            /// <summary>
            /// Same as result with removeEmoji applied.
            /// </summary>
            public string resultNoEmoji
            {
                // Runs result before stripping.
                get
                {
                    // Reruns the whole formatting on every read.
                    return removeEmoji(result);
                }
            }
            /// <summary>
            /// The free-text part of the answer that follows its coded first character or
            /// characters. Types with no comment part give "".
            /// </summary>
            public string comment
            {
                // Builds the comment from type and answer.
                get
                {
                    // Stays empty for any type not handled below.
                    string c = string.Empty;
                    // Pass/fail answers keep one code character; "Fcracked" gives "cracked".
                    if (type == "pfn" || type == "passfail")
                    {
                        // A one-character answer has no comment, so c stays empty.
                        if (answer.Length > 1) c = answer.Substring(1);
                    }

                    // A separate if chain from the pass/fail test above, so these else branches
                    // are not skipped for pass/fail types. Two leading characters are dropped, so
                    // "N reason" gives "reason".
                    if (type == "ynreason" || type == "nyreason")
                    {
                        // An answer of two characters or fewer gives no comment.
                        if (answer.Length > 2) c = answer.Substring(2);
                    }
                    else if (type == "dropdown")
                    {
                        // Splits on newline to find where the selected option ends.
                        string[] optionlist = answer.Split('\n');
                        // Everything after the first newline, so "Red\nfaded" gives "faded", and
                        // any later newlines are kept in the comment.
                        if (optionlist.Count() > 1) c = answer.Substring(optionlist[0].Length + 1);
                    }
                    else if (type == "textbox")
                    {
                        // Returns the answer unchanged.
                        c = answer;
                    }
                    // Returns the comment, or "" when there is none.
                    return c;
                }
            }

            /// <summary>
            /// Sets index to -1 as the "not supplied" marker and gives code and longtext empty
            /// strings.
            /// </summary>
            public Answer()
            {
                // Matches the marker used when the JSON has no index.
                index = -1;
                // Empty string, not null.
                code = string.Empty;
                // Empty string, not null.
                longtext = string.Empty;
            }

            /// <summary>
            /// The parameter shadows the question property, so the property has to be written as
            /// this.question.
            /// </summary>
            public Answer(JObject question)
            {
                // Defaults are set first so the optional keys below only overwrite them when
                // present.
                index = -1;
                // Empty string until the JSON supplies one.
                code = string.Empty;
                // Empty string until the JSON supplies one.
                longtext = string.Empty;
                // A missing key converts to a null string rather than throwing.
                this.question = (string)question["question"];
                // A missing key gives null, which falls to the default branch of option().
                this.type = (string)question["type"];
                // A missing key converts to null.
                this.answer = (string)question["answer"];
                // A missing key converts to null.
                this.copiedFrom = (string)question["copiedFrom"];
                // A missing key converts to null.
                this.external_ref = (string)question["external_ref"];
                // Both the key and its value are tested, so an explicit JSON null leaves index at
                // -1 instead of failing the int conversion.
                if (question["index"] != null && ((JValue)question["index"]).Value != null) index = (int)question["index"];
                // Only replaces the empty default when the key is present.
                if (question["code"] != null) code = (string)question["code"];
                // Only replaces the empty default when the key is present.
                if (question["longtext"] != null) longtext = (string)question["longtext"];
            }

            /// <summary>
            /// The option types need question to contain '|' with the options after it; without
            /// one, options[1] throws IndexOutOfRangeException.
            /// </summary>
            private string option(string type, string question, string answer)
            { //Return a human readable form of the question.
                // Set by whichever case splits the question.
                string[] options;
                // Any type not listed falls to default and returns the raw answer.
                switch (type)
                {
                    // Radioset answers hold the index of the chosen option.
                    case "radioset":
                        // The options follow the first '|'.
                        options = question.Split('|');
                        // Example: "Colour?|Red_Green_Blue" with answer "1" gives "Green".
                        return radioset(options[1], answer);

                    // Yes/no answers hold a "Y" or "N" code.
                    case "yesno":
                        // The labels follow the first '|'.
                        options = question.Split('|');
                        // Example: "Ok?|Yes_No" with answer "N" gives "No".
                        return _yesno(options[1], answer);

                    // Adds a third label for an "A" answer.
                    case "nayesno":
                        // The labels follow the first '|'.
                        options = question.Split('|');
                        // Needs three '_'-separated labels when the answer is "A".
                        return nayesno(options[1], answer);

                    // The selected option is the answer's first line.
                    case "dropdown":
                        // The part before the first newline.
                        string[] optionArray = answer.Split('\n');
                        // The rest of the answer is the comment.
                        return optionArray[0];

                    // Shares its code with nyreason.
                    case "ynreason":
                    // Only the first character is tested; the rest is the comment.
                    case "nyreason":
                        // Only a leading "Y" or "N" counts; anything else gives "".
                        if (answer.StartsWith("Y")) return "Yes"; if (answer.StartsWith("N")) return "No"; return "";

                    // Shares its code with pfn.
                    case "passfail":
                    // Tested in the order P, F, A.
                    case "pfn":
                        // Anything other than a leading P, F or A gives "".
                        if (answer.StartsWith("P")) return "Pass"; if (answer.StartsWith("F")) return "Fail"; if (answer.StartsWith("A")) return "N/A"; return "";

                    // Returns the answer unchanged apart from the case below.
                    case "numerictextbox":
                        // A lone decimal point is shown as "0".
                        if (answer.Equals(".")) return "0";
                        // Any other value is returned as typed.
                        return answer;

                    // Answers are stored as yyyy-MM-dd and shown as dd/MM/yyyy.
                    case "date":
                        // Stays "" if the parse fails.
                        string returnString = "";
                        // Any parse failure is caught below.
                        try
                        {
                            // The invariant culture makes the parse the same whatever the
                            // machine's locale.
                            returnString = DateTime.ParseExact(answer, "yyyy-MM-dd",
                                System.Globalization.CultureInfo.InvariantCulture).ToString("dd/MM/yyyy");
                        }
                        catch (Exception)
                        {
                            // A null or badly formatted date gives "" instead of throwing.
                            returnString = "";
                        }

                        // Returns the reformatted date or "".
                        return returnString;

                    // Any type not listed above.
                    default:
                        // The answer is returned as it is.
                        return answer;
                }
            }
            /// <summary>
            /// Picks the '_'-separated label at the position given by answer.
            /// </summary>
            private string radioset(string option, string answer)
            {
                // Labels are counted from 0.
                string[] options = option.Split('_');
                // Bad input is caught and turned into "".
                try
                {
                    // A non-numeric answer, or one outside the Int16 range, throws and is caught.
                    int optionIndex = Convert.ToInt16(answer);
                    // A negative or too-large index throws IndexOutOfRangeException, which is also
                    // caught, so the result is "".
                    return options[optionIndex];
                }
                catch (Exception)
                {
                    // Every failure gives an empty string.
                    return string.Empty;
                }
            }
            /// <summary>
            /// Maps Y, N and A to the first, second and third labels.
            /// </summary>
            private string nayesno(string option, string answer)
            {
                // Labels are '_'-separated.
                string[] options = option.Split('_');
                // The whole answer must equal the code exactly.
                switch (answer)
                {
                    // First label.
                    case "Y":
                        // Returns the first label.
                        return options[0];
                    // Second label.
                    case "N":
                        // Returns the second label.
                        return options[1];
                    // Third label.
                    case "A":
                        // Throws IndexOutOfRangeException if fewer than three labels are given.
                        return options[2];
                }

                // Any other answer, including "", gives an empty string.
                return "";
            }
            /// <summary>
            /// Like nayesno, but with only Y and N.
            /// </summary>
            private string _yesno(string option, string answer)
            {
                // Labels are '_'-separated.
                string[] options = option.Split('_');
                // The whole answer must equal the code exactly.
                switch (answer)
                {
                    // First label.
                    case "Y":
                        // Returns the first label.
                        return options[0];
                    // Second label.
                    case "N":
                        // Returns the second label.
                        return options[1];
                }

                // Any other answer, including "", gives an empty string.
                return "";
            }

        }
        /// <summary>
        /// Utility class for getting and setting Personnel Detail data.
        /// </summary>
        public partial class PersonnelDetail
        {
            /// <summary>
            /// Also used by getRoutes, so it has to be set before routes are fetched.
            /// </summary>
            public int id { get; set; }
            /// <summary>
            /// Stored as an int.
            /// </summary>
            public int mobile_user { get; set; }
            /// <summary>
            /// Read from "employee_ref" when parsed.
            /// </summary>
            public string employee_ref { get; set; }
            /// <summary>
            /// Required by Validate.
            /// </summary>
            public string first_name { get; set; }
            /// <summary>
            /// Required by Validate.
            /// </summary>
            public string last_name { get; set; }
            /// <summary>
            /// Set to "" by the parameterless constructor.
            /// </summary>
            public string position { get; set; }
            /// <summary>
            /// Loaded by assignJSON and sent by asJSON.
            /// </summary>
            public int department_id { get; set; } //Write Only
            /// <summary>
            /// Read from "telephone" when parsed.
            /// </summary>
            public string telephone { get; set; }
            /// <summary>
            /// Read from "mobile" when parsed.
            /// </summary>
            public string mobile { get; set; }
            /// <summary>
            /// Required by Validate.
            /// </summary>
            public string email { get; set; }
            /// <summary>
            /// Private; only assignJSON sets it, and asJSON sends it.
            /// </summary>
            private string password { get; set; } //Write Only
            /// <summary>
            /// True whenever the loaded password is non-null, including an empty string.
            /// </summary>
            public bool ispasswordset { get { return password != null; } }
            /// <summary>
            /// Set by assignJSON and sent by asJSON.
            /// </summary>
            private string device_id { get; set; } //Read only please
            /// <summary>
            /// Exposes the private gcm_id for reading only.
            /// </summary>
            public string GCMID { get { return gcm_id; } }
            /// <summary>
            /// Set only by assignJSON.
            /// </summary>
            private string gcm_id { get; set; } //Read only please
            /// <summary>
            /// Read-only view of apns_id, which asJSON does not send.
            /// </summary>
            public string APNSID { get { return apns_id; } }
            /// <summary>
            /// Set only by assignJSON.
            /// </summary>
            private string apns_id { get; set; } //Read only please
            /// <summary>
            /// Read-only view of fcm_id, which asJSON does not send.
            /// </summary>
            public string FCMID { get { return fcm_id; } }
            /// <summary>
            /// Set only by assignJSON.
            /// </summary>
            private string fcm_id { get; set; } //Read only please
            /// <summary>
            /// DateTime.MinValue means unset and is sent as null.
            /// </summary>
            public DateTime date_of_birth { get; set; }
            /// <summary>
            /// Read from "gender" when parsed.
            /// </summary>
            public string gender { get; set; }
            /// <summary>
            /// Read from "ni_number" when parsed.
            /// </summary>
            public string ni_number { get; set; }
            /// <summary>
            /// Read from "address_1" when parsed.
            /// </summary>
            public string address_1 { get; set; }
            /// <summary>
            /// Read from "address_2" when parsed.
            /// </summary>
            public string address_2 { get; set; }
            /// <summary>
            /// Read from "city" when parsed.
            /// </summary>
            public string city { get; set; }
            /// <summary>
            /// Read from "county" when parsed.
            /// </summary>
            public string county { get; set; }
            /// <summary>
            /// Kept as a string, not a number.
            /// </summary>
            public string daily_working_hours { get; set; }
            /// <summary>
            /// DateTime.MinValue means unset.
            /// </summary>
            public DateTime employment_start_date { get; set; }
            /// <summary>
            /// DateTime.MinValue means unset.
            /// </summary>
            public DateTime employment_end_date { get; set; }
            /// <summary>
            /// Read from "notes" when parsed.
            /// </summary>
            public string notes { get; set; }
            /// <summary>
            /// Private; loaded by assignJSON and sent back by asJSON.
            /// </summary>
            private int user_id { get; set; } //Read only please
            /// <summary>
            /// Stored as an int.
            /// </summary>
            public int vehicle_check { get; set; }
            /// <summary>
            /// Private, with no public accessor; it is only read and written through JSON.
            /// </summary>
            private int status { get; set; }
            /// <summary>
            /// Read from "default_store_id" when parsed.
            /// </summary>
            public int default_store_id { get; set; }
            /// <summary>
            /// Set to "" by the parameterless constructor.
            /// </summary>
            public string external_ref { get; set; }
            /// <summary>
            /// Only each Prompt's id is used, when writing prompt_option_id.
            /// </summary>
            public List<Prompt> routes { get; set; }


            /// <summary>
            /// Makes a request for the current id, so a call before id is set asks about id 0.
            /// </summary>
            public List<Prompt> getRoutes()
            {
                // Returned empty when there is no data.
                List<Prompt> routeList = new List<Prompt>();
                // Fetches the route list for the current id.
                string jsonRoutes = getPersonnelRoutes(id);
                // A null reply gives an empty list.
                if (jsonRoutes != null)
                {
                    // The reply has to be a JSON array, or Parse throws.
                    JArray jp = JArray.Parse(jsonRoutes);
                    // An empty array gives an empty list.
                    int counter = jp.Count;

                    // Walks the array in order.
                    for (int i = 0; i < counter; i++)
                    {
                        // Each element has to be a JSON object, or the cast throws.
                        JObject jo = (JObject)jp[i];
                        // Only id is filled in; any other Prompt fields keep their defaults.
                        Prompt prompt = new Prompt();
                        // The value comes from each element's "prompt_option_id".
                        prompt.id = getJSONObjectInt(jo, "", "prompt_option_id");
                        // Keeps the reply's order.
                        routeList.Add(prompt);
                    }

                }
                // Returns the routes, empty when none came back.
                return routeList;
            }

            /// <summary>
            /// A blank record whose string defaults and empty routes list keep asJSON and
            /// routesasJSON from seeing null routes.
            /// </summary>
            public PersonnelDetail()
            {
                // Empty rather than null.
                external_ref = "";
                // Starts at 0.
                status = 0;
                // Empty rather than null.
                position = "";
                // Starts as an empty list.
                routes = new List<Prompt>();
            }
            /// <summary>
            /// This function returns the personnel detail of the matching external reference if found.
            /// If not found, a blank personnel detail object is returned.
            /// </summary>
            public PersonnelDetail(string extref)
            {
                // Only the not-found exception is turned into a blank record; others are passed
                // on.
                try
                {
                    // Looks up by external reference.
                    string json = getPersonnelDetail(extref);
                    // Also makes a second request for routes.
                    assignJSON(json);
                }
                catch (RallatiaObjectNotFoundException) //No matches
                {
                    // The blank record mirrors the parameterless constructor; id stays 0.
                    this.external_ref = "";
                    // Starts at 0.
                    this.status = 0;
                    // Empty rather than null.
                    this.position = "";
                    // Starts as an empty list.
                    this.routes = new List<Prompt>();
                }
                catch (Exception ex)
                {
                    // Passes any other exception on.
                    throw ex;
                }
            }
            /// <summary>
            /// This function returns the personnel detail of the matching id if found.
            /// If not found, an exception is thrown.
            /// </summary>
            public PersonnelDetail(int personnel_Detail_ID)
            {
                // The lookup is outside the try, so a not-found exception reaches the caller
                // directly.
                string json = getPersonnelDetail(personnel_Detail_ID);
                // Only the parsing is inside the try.
                try
                {
                    // Loads the fields and then the routes.
                    assignJSON(json);
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
            }
            /// <summary>
            /// Loads from an object that is already parsed, but still makes the routes request
            /// inside assignJSON.
            /// </summary>
            public PersonnelDetail(JObject values)
            {
                // Any failure is passed on.
                try
                {
                    // Uses the JObject overload directly.
                    assignJSON(values);
                }
                catch (Exception ex)
                {
                    // Passes the exception on to the caller.
                    throw ex;
                }
            }
            /// <summary>
            /// This function takes the JSON as input and converts to the perosnnel detail object.
            /// </summary>
            private void assignJSON(string JSON)
            {
                // The text has to be a JSON object, or Parse throws.
                JObject values = JObject.Parse(JSON);
                // Delegates to the JObject overload.
                assignJSON(values);
            }
            /// <summary>
            /// Every field is read from the "PersonnelDetail" section and overwritten, whatever it
            /// held before.
            /// </summary>
            private void assignJSON(JObject values)
            {
                // Read first, because getRoutes at the end uses it.
                id = getJSONObjectInt(values, "PersonnelDetail", "id");
                external_ref = getJSONObjectString(values, "PersonnelDetail", "external_ref");
                mobile_user = getJSONObjectInt(values, "PersonnelDetail", "mobile_user");
                employee_ref = getJSONObjectString(values, "PersonnelDetail", "employee_ref");
                first_name = getJSONObjectString(values, "PersonnelDetail", "first_name");
                last_name = getJSONObjectString(values, "PersonnelDetail", "last_name");
                department_id = getJSONObjectInt(values, "PersonnelDetail", "department_id");
                telephone = getJSONObjectString(values, "PersonnelDetail", "telephone");
                status = getJSONObjectInt(values, "PersonnelDetail", "status");
                position = getJSONObjectString(values, "PersonnelDetail", "position");
                mobile = getJSONObjectString(values, "PersonnelDetail", "mobile");
                email = getJSONObjectString(values, "PersonnelDetail", "email");
                // Loaded so ispasswordset can report it and asJSON can send it back.
                password = getJSONObjectString(values, "PersonnelDetail", "password"); //Write Only
                device_id = getJSONObjectString(values, "PersonnelDetail", "device_id"); //Read only
                gcm_id = getJSONObjectString(values, "PersonnelDetail", "gcm_id"); //Read only
                apns_id = getJSONObjectString(values, "PersonnelDetail", "apns_id"); //Read only
                fcm_id = getJSONObjectString(values, "PersonnelDetail", "fcm_id"); //Read only
                date_of_birth = getJSONObjectDateTime(values, "PersonnelDetail", "date_of_birth");
                gender = getJSONObjectString(values, "PersonnelDetail", "gender");
                ni_number = getJSONObjectString(values, "PersonnelDetail", "ni_number");
                address_1 = getJSONObjectString(values, "PersonnelDetail", "address_1");
                address_2 = getJSONObjectString(values, "PersonnelDetail", "address_2");
                city = getJSONObjectString(values, "PersonnelDetail", "city");
                county = getJSONObjectString(values, "PersonnelDetail", "county");
                daily_working_hours = getJSONObjectString(values, "PersonnelDetail", "daily_working_hours");
                employment_start_date = getJSONObjectDateTime(values, "PersonnelDetail", "employment_start_date");
                employment_end_date = getJSONObjectDateTime(values, "PersonnelDetail", "employment_end_date");
                notes = getJSONObjectString(values, "PersonnelDetail", "notes");
                // Loaded so asJSON can send it back.
                user_id = getJSONObjectInt(values, "PersonnelDetail", "user_id"); //Read only
                vehicle_check = getJSONObjectInt(values, "PersonnelDetail", "vehicle_check");
                default_store_id = getJSONObjectInt(values, "PersonnelDetail", "default_store_id");
                // Must come after id is set; it replaces routes with a freshly fetched list and
                // costs one extra request per load.
                routes = getRoutes();


            }
            /// <summary>
            /// This function creates the JSON for this personnel detail.
            /// </summary>
            public string asJSON()
            {
                //Create routes
                JArray routesArray = new JArray();
                // Null routes give an empty "routes" array.
                if (routes != null)
                {
                    // Only each route's id is written.
                    foreach (Prompt prompt in routes)
                    {

                        // Each route becomes {"prompt_option_id": id}.
                        JObject values = new JObject(
                        new JProperty("prompt_option_id", prompt.id));
                        // Keeps the list's order.
                        routesArray.Add(values);

                    }
                }
                // apns_id and fcm_id are loaded but not written here.
                JObject personnelDetail = new JObject(
                    new JProperty("id", id),
                    new JProperty("external_ref", external_ref),
                    new JProperty("mobile_user", mobile_user),
                   new JProperty("employee_ref", employee_ref),
                   new JProperty("first_name", first_name),
                   new JProperty("last_name", last_name),
                   new JProperty("department_id", department_id),
                   new JProperty("telephone", telephone),
                   new JProperty("status", status),
                   new JProperty("position", position),
                   new JProperty("mobile", mobile),
                   new JProperty("email", email),
                   new JProperty("password", password),
                   new JProperty("device_id", device_id),
                   new JProperty("gcm_id", gcm_id),
                   new JProperty("date_of_birth", date_of_birth.Equals(DateTime.MinValue) ? null : date_of_birth.ToString("yyyy-MM-dd HH:mm:ss")),
                   new JProperty("gender", gender),
                   new JProperty("ni_number", ni_number),
                   new JProperty("address_1", address_1),
                   new JProperty("address_2", address_2),
                   new JProperty("city", city),
                   new JProperty("county", county),
                   new JProperty("daily_working_hours", daily_working_hours),
                   new JProperty("employment_start_date", employment_start_date.Equals(DateTime.MinValue) ? null : employment_start_date.ToString("yyyy-MM-dd HH:mm:ss")),
                   new JProperty("employment_end_date", employment_end_date.Equals(DateTime.MinValue) ? null : employment_end_date.ToString("yyyy-MM-dd HH:mm:ss")),
                   new JProperty("notes", notes),
                   new JProperty("user_id", user_id),
                   new JProperty("default_store_id", default_store_id),
                   new JProperty("vehicle_check", vehicle_check),
                   new JProperty("routes", routesArray)
                       );

                //Create JSON array of requested parameters.
                JObject json = new JObject(new JProperty("PersonnelDetail", personnelDetail));

                // Wrapped as {"PersonnelDetail": {...}}, the same shape assignJSON reads.
                return json.ToString();
            }
            /// <summary>
            /// Sends only the routes, as {"PersonnelOption": [...]}.
            /// </summary>
            public string routesasJSON()
            {
                //Create routes
                JArray routesArray = new JArray();                
                    // Unlike asJSON there is no null check; every constructor path shown leaves
                    // routes as a list, but a null assigned through the public setter throws here.
                    foreach (Prompt prompt in routes)
                    {
                        // Each route becomes {"prompt_option_id": id}.
                        JObject values = new JObject(
                        new JProperty("prompt_option_id", prompt.id));
                        // Keeps the list's order.
                        routesArray.Add(values);
                    }
                
                //Create JSON array of requested parameters.
                JObject json = new JObject(new JProperty("PersonnelOption", routesArray));

                // Returns the indented JSON text.
                return json.ToString();
            }
            /// <summary>
            /// Collects all messages before throwing, in the same way as JobType.Validate.
            /// </summary>
            public bool Validate()
            {
                // Each message is added with a leading newline.
                string results = "";

                // Null and empty both count as blank.
                if (first_name == string.Empty || first_name == null)
                    results = "\nFirst Name cannot be blank";
                // Null and empty both count as blank.
                if (last_name == string.Empty || last_name == null)
                    results += "\nLast Name cannot be blank";
                // Only emptiness is checked; the email's format is not.
                if (email == string.Empty || email == null)
                    results += "\nEmail cannot be blank";

                // Example: blank first_name and email give "First Name cannot be blank\nEmail
                // cannot be blank".
                if (results != "")
                    throw new ValidationFailureException(results.Substring(1));

                // Only reached when every check passed.
                return true;

            }
        }

    }

}
