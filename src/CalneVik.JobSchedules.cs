/*
 * Maps job questions, schedule questions, schedules, schedule logs and job reports between C#
 * objects and a JSON web API. Each type reads its fields from a JObject through the shared
 * getJSONObjectInt/String/DateTime helpers, naming its own root key ("JobQuestion", "JobSchedule"
 * and so on). asJSON writes the fields back under that same key. Save, Send, Cancel, Delete and
 * addLog build a URL from getAPIPath and the id, send it through the request helpers and parse the
 * reply, taking a new id from its "id" when the object had none. JobSchedule validates itself
 * before saving and throws on an "Error" reply; the other posting methods report a reply that does
 * not parse as -1.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MiroVio
{
    public partial class CalneVik
    {
        public partial class JobQuestion
        {
            /// <summary>
            /// Fills the question from a JObject, reading every field under the "JobQuestion" key
            /// that asJSON also writes. order is read here, but asJSON does not write it back, so a
            /// Save does not send it.
            /// </summary>
            public JobQuestion(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "JobQuestion", "id");
                    job_type_id = getJSONObjectInt(values, "JobQuestion", "job_type_id");
                    external_ref = getJSONObjectString(values, "JobQuestion", "external_ref");
                    field_name = getJSONObjectString(values, "JobQuestion", "field_name");
                    field_type = getJSONObjectString(values, "JobQuestion", "field_type");
                    cake_params = getJSONObjectString(values, "JobQuestion", "cake_params");
                    status = getJSONObjectInt(values, "JobQuestion", "status");
                    order = getJSONObjectInt(values, "JobQuestion", "order");
                    created = getJSONObjectDateTime(values, "JobQuestion", "created");
                    modified = getJSONObjectDateTime(values, "JobQuestion", "modified");

                    display_schedule = getJSONObjectInt(values, "JobQuestion", "display_schedule");

                    display_joblist = getJSONObjectInt(values, "JobQuestion", "display_joblist");

                    // Only an int value of exactly 1 gives true; 0, 2 or any other int gives
                    // false. asJSON sends it back as the string "1" or "0".
                    office_only = getJSONObjectInt(values, "JobQuestion", "office_only") == 1 ?  true :  false;


                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// The id always goes into the URL, so a new question posts to ".../jobquestion/0". A
            /// reply that does not parse returns -1 and leaves the id as it was, so a caller has to
            /// check for -1 as well as 0.
            /// </summary>
            public Int32 Save()
            {
                String apiURL = getAPIPath() + "/jobquestion/" + id;

                String response = PostRequest(apiURL, asJSON());
                try
                {
                    JObject o = JObject.Parse(response);
                    // Only the presence of "Success" is tested, not its value. A reply without it
                    // leaves id untouched, so a new question returns 0.
                    if (o["Success"] != null)
                    {
                        // Only a new question takes its id from the reply; an existing id is kept.
                        // The reply's "id" is read as a string and converted, so "42" becomes 42.
                        if (id == 0) id = Convert.ToInt32((String)o["id"]);
                    }
                }
                catch (Exception)
                {
                    // A reply "id" that Convert.ToInt32 cannot read throws inside the try block
                    // and also lands here, before id is assigned.
                    return -1;
                }

                return id;
            }

            public String asJSON()
            {
                // Ints go out as JSON numbers, but office_only goes out as a string. created and
                // modified are passed as raw DateTime values, so Json.NET uses its own date format
                // and sends DateTime.MinValue as a date rather than as null, unlike
                // JobSchedule.asJSON.
                JObject o = new JObject(new JProperty("JobQuestion",
                    new JObject(
                        new JProperty("id", id),
                        new JProperty("job_type_id", job_type_id),
                        new JProperty("external_ref", external_ref),
                        new JProperty("field_name", field_name),
                        new JProperty("field_type", field_type),
                        new JProperty("cake_params", cake_params),
                        new JProperty("status", status),
                        new JProperty("created", created),
                        new JProperty("modified", modified),
                        new JProperty("display_schedule", display_schedule),
                        new JProperty("display_joblist", display_joblist),
                        new JProperty("office_only",office_only? "1" : "0")
                    )));
                return o.ToString();
            }

        }

        /// <summary>
        /// Has the same shape as JobQuestion, but uses the "JobScheduleQuestion" root key, has no
        /// office_only and can load itself by id. job_type_id and status are private, so they can
        /// only come from the JSON constructors, yet asJSON still sends them.
        /// </summary>
        public class JobScheduleQuestion
        {
            public Int32 id { get; set; }
            private Int32 job_type_id { get; set; }
            public string external_ref { get; set; }
            public string field_name { get; set; }
            public string field_type { get; set; }
            public string cake_params { get; set; }
            private Int32 status { get; set; }
            public Int32 order { get; set; }
            public DateTime created { get; set; }
            public DateTime modified { get; set; }

            public Int32 display_schedule { get; set; }

            public Int32 display_joblist { get; set; }

            public JobScheduleQuestion()
            {
            }

            /// <summary>
            /// Fetches the JSON text through getJobQuestion for the given id and reads it under the
            /// "JobScheduleQuestion" key. A reply that is not JSON makes JObject.Parse throw, and
            /// the exception leaves the constructor.
            /// </summary>
            public JobScheduleQuestion(Int32 JobScheduleQuestionID)
            {
                String json = getJobQuestion(JobScheduleQuestionID);
                try
                {
                    JObject o = JObject.Parse(json);
                    id = getJSONObjectInt(o, "JobScheduleQuestion", "id");
                    job_type_id = getJSONObjectInt(o, "JobScheduleQuestion", "job_type_id");
                    external_ref = getJSONObjectString(o, "JobScheduleQuestion", "external_ref");
                    field_name = getJSONObjectString(o, "JobScheduleQuestion", "field_name");
                    field_type = getJSONObjectString(o, "JobScheduleQuestion", "field_type");
                    cake_params = getJSONObjectString(o, "JobScheduleQuestion", "cake_params");
                    status = getJSONObjectInt(o, "JobScheduleQuestion", "status");
                    order = getJSONObjectInt(o, "JobScheduleQuestion", "order");
                    created = getJSONObjectDateTime(o, "JobScheduleQuestion", "created");
                    modified = getJSONObjectDateTime(o, "JobScheduleQuestion", "modified");

                    display_schedule = getJSONObjectInt(o, "JobScheduleQuestion", "display_schedule");

                    display_joblist = getJSONObjectInt(o, "JobScheduleQuestion", "display_joblist");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Reads the same fields as the id constructor, but from an object that has already
            /// been parsed, so no request is made.
            /// </summary>
            public JobScheduleQuestion(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "JobScheduleQuestion", "id");
                    job_type_id = getJSONObjectInt(values, "JobScheduleQuestion", "job_type_id");
                    external_ref = getJSONObjectString(values, "JobScheduleQuestion", "external_ref");
                    field_name = getJSONObjectString(values, "JobScheduleQuestion", "field_name");
                    field_type = getJSONObjectString(values, "JobScheduleQuestion", "field_type");
                    cake_params = getJSONObjectString(values, "JobScheduleQuestion", "cake_params");
                    status = getJSONObjectInt(values, "JobScheduleQuestion", "status");
                    order = getJSONObjectInt(values, "JobScheduleQuestion", "order");
                    created = getJSONObjectDateTime(values, "JobScheduleQuestion", "created");
                    modified = getJSONObjectDateTime(values, "JobScheduleQuestion", "modified");

                    display_schedule = getJSONObjectInt(values, "JobScheduleQuestion", "display_schedule");
                    display_joblist = getJSONObjectInt(values, "JobScheduleQuestion", "display_joblist");

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Posts to ".../JobScheduleQuestion/{id}" even when id is 0. It returns -1 when the
            /// reply does not parse, the new id when a new record gets one, and the existing id
            /// otherwise.
            /// </summary>
            public Int32 Save()
            {
                String apiURL = getAPIPath() + "/JobScheduleQuestion/" + id;

                String response = PostRequest(apiURL, asJSON());
                try
                {
                    JObject o = JObject.Parse(response);
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)o["id"]);
                    }
                }
                catch (Exception)
                {
                    return -1;
                }

                return id;
            }

            /// <summary>
            /// order is not written, and the dates go out as raw DateTime values, as in
            /// JobQuestion.asJSON.
            /// </summary>
            public String asJSON()
            {
                JObject o = new JObject(new JProperty("JobScheduleQuestion",
                    new JObject(
                        new JProperty("id", id),
                        new JProperty("job_type_id", job_type_id),
                        new JProperty("external_ref", external_ref),
                        new JProperty("field_name", field_name),
                        new JProperty("field_type", field_type),
                        new JProperty("cake_params", cake_params),
                        new JProperty("status", status),
                        new JProperty("created", created),
                        new JProperty("modified", modified),
                        new JProperty("display_schedule", display_schedule),
                        new JProperty("display_joblist", display_joblist)
                    )));
                return o.ToString();
            }


        }

        /// <summary>
        /// A plain holder with no JSON mapping of its own; qty is kept as a string.
        /// </summary>
        public class JobPartToFit
        {
            public Int32 id { get; set; }
            public Int32 product_id { get; set; }
            public String qty { get; set; }

            public JobPartToFit()
            {
            }
        }

        /// <summary>
        /// One scheduled booking of a job. Ints use 0 for "not set", and dates use
        /// DateTime.MinValue, which asJSON sends as null.
        /// </summary>
        public class JobSchedule
        {
            public Int32 id { get; set; }
            public Int32 customer_id { get; set; }
            public Int32 job_id { get; set; }
            public Int32 job_type_id { get; set; }
            public Int32 personnel_id { get; set; }
            public DateTime start_datetime { get; set; }
            public DateTime end_datetime { get; set; }
            public Boolean all_day { get; set; }
            public Int32 status_id { get; set; }
            public Int32 priority { get; set; }
            public Int32 schedule_status { get; set; }
            public String reason { get; set; }
            public DateTime modified { get; set; }
            public String external_ref { get; set; }



            /// <summary>
            /// Sets the strings to empty and the dates to MinValue, so a new schedule serialises
            /// empty strings and null dates instead of null strings and year-one dates.
            /// </summary>
            public JobSchedule()
            {
                external_ref = "";
                reason = "";
                start_datetime = DateTime.MinValue;
                end_datetime = DateTime.MinValue;
                all_day = false;
                job_type_id = 0;
                status_id = 0;
                modified = DateTime.MinValue;
            }

            /// <summary>
            /// Loads the schedule by its external reference; when none has it, the schedule stays
            /// as the default constructor leaves it.
            /// </summary>
            public JobSchedule(String clientJobScheduleNum) : this()
            {
                // The external reference is passed as the second argument to GetRequest. Any reply
                // other than errorRecordNotFound must be JSON, or JObject.Parse throws out of the
                // constructor.
                String json = GetRequest(getAPIPath() + "/jobschedule/extref/X", clientJobScheduleNum);
                if (json != errorRecordNotFound) setValuesFromJSONObject(JObject.Parse(json));
            }

            /// <summary>
            /// Loads through getJobSchedule. A reply that is not JSON throws, and the exception
            /// leaves the constructor.
            /// </summary>
            public JobSchedule(Int32 jobscheduleID)
            {
                String json = getJobSchedule(jobscheduleID);
                try
                {
                    JObject o = JObject.Parse(json);
                    setValuesFromJSONObject(o);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Does not chain to the default constructor; setValuesFromJSONObject assigns every
            /// field itself.
            /// </summary>
            public JobSchedule(JObject values)
            {
                setValuesFromJSONObject(values);
            }

            /// <summary>
            /// Reads exactly the 14 fields that asJSON writes, so a loaded schedule can be saved
            /// back with every field it had. all_day is true only for the int value 1.
            /// </summary>
            private void setValuesFromJSONObject(JObject values)
            {
                id = getJSONObjectInt(values, "JobSchedule", "id");
                external_ref = getJSONObjectString(values, "JobSchedule", "external_ref");
                customer_id = getJSONObjectInt(values, "JobSchedule", "customer_id");
                job_type_id = getJSONObjectInt(values, "JobSchedule", "job_type_id");
                job_id = getJSONObjectInt(values, "JobSchedule", "job_id");
                personnel_id = getJSONObjectInt(values, "JobSchedule", "personnel_id");
                start_datetime = getJSONObjectDateTime(values, "JobSchedule", "start_datetime");
                schedule_status = getJSONObjectInt(values, "JobSchedule", "schedule_status");
                status_id = getJSONObjectInt(values, "JobSchedule", "status_id");
                priority = getJSONObjectInt(values, "JobSchedule", "priority");
                end_datetime = getJSONObjectDateTime(values, "JobSchedule", "end_datetime");
                all_day = getJSONObjectInt(values, "JobSchedule", "all_day") == 1 ? true : false;
                reason = getJSONObjectString(values, "JobSchedule", "reason");
                modified = getJSONObjectDateTime(values, "JobSchedule", "modified");
            }

            /// <summary>
            /// Dates use the "yyyy-MM-dd HH:mm:ss" pattern, and DateTime.MinValue becomes null.
            /// all_day goes out as the string "1" or "0", while the other ints go out as numbers.
            /// </summary>
            public String asJSON()
            {
                JObject o = new JObject(new JProperty("JobSchedule",
                    new JObject(
                        new JProperty("id", id),
                      new JProperty("external_ref", external_ref),
                        new JProperty("customer_id", customer_id),
                        new JProperty("job_type_id", job_type_id),
                        new JProperty("job_id", job_id),
                        new JProperty("personnel_id", personnel_id),
                        new JProperty("start_datetime", start_datetime.Equals(DateTime.MinValue) ? null : start_datetime.ToString("yyyy-MM-dd HH:mm:ss")),
                        new JProperty("schedule_status", schedule_status),
                        new JProperty("status_id", status_id),
                        new JProperty("priority", priority),
                        new JProperty("end_datetime", end_datetime.Equals(DateTime.MinValue) ? null : end_datetime.ToString("yyyy-MM-dd HH:mm:ss")),
                        new JProperty("all_day", all_day ? "1" : "0"),
                        new JProperty("reason", reason),
                        new JProperty("modified", modified.Equals(DateTime.MinValue) ? null : modified.ToString("yyyy-MM-dd HH:mm:ss"))
                    )));
                return o.ToString();
            }

            /// <summary>
            /// Collects field errors as JSON-style text keyed by field name and throws them all at
            /// once. It returns true only when nothing failed and never returns false. For example,
            /// job_id 0, personnel_id 0 and schedule_status 1 produce both entries, joined by ", ".
            /// </summary>
            public Boolean Validate()
            {
                String validationResult = "";
                if (!(job_id > 0)) validationResult = @"""job_id"": [
    ""Job ID must be set""
  ]";
                // personnel_id is required only once schedule_status is above 0, so a schedule
                // with status 0 may have no personnel.
                if (personnel_id <= 0 && schedule_status > 0)
                    validationResult += (validationResult.Length > 0 ? ", " : "") + @"""personnel_id"": [
    ""Personnel ID must be set""
  ]";
                if (validationResult != "")
                {
                    // The message is a JSON object text, with each failed field mapped to an array
                    // of messages.
                    throw new ValidationFailureException(@"{
" + validationResult + @"
}");
                }
                else
                {
                    return true;
                }
            }

            /// <summary>
            /// Validate throws before any request is made, so an invalid schedule never reaches the
            /// API. A new schedule (id 0) posts to "/jobschedules", and an existing one posts to
            /// "/jobschedule/{id}".
            /// </summary>
            public Int32 Save()
            {
                Validate();
                String apiURL = getAPIPath() + (id == 0 ? "/jobschedules" : "/jobschedule/" + id.ToString());

                String response = PostRequest(apiURL, asJSON());
                // Unlike the question Save methods, a reply that does not parse is not turned into
                // -1. That exception, and the ValidationFailureException from an "Error" reply,
                // both leave this method.
                try
                {
                    JObject o = JObject.Parse(response);
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)o["id"]);
                    }
                    // "Error" is checked after "Success", so a reply carrying both still stores
                    // the new id before throwing.
                    if (o["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(o));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return id;
            }

            /// <summary>
            /// Any reply that parses as JSON and has no "Error" counts as success, even one without
            /// "Success". An "Error" reply, or one that does not parse, gives false.
            /// </summary>
            public Boolean Delete()
            {

                // The id always goes into the URL, so an unsaved schedule sends a delete for
                // "/jobschedule/0".
                String apiURL = getAPIPath() + "/jobschedule/" + id.ToString();

                String response = DeleteRequest(apiURL, "");
                try
                {
                    JObject o = JObject.Parse(response);
                    if (o["Error"] != null) return false;
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)o["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Posts the bare text "send" as the body, not JSON. It returns -1 for a reply that
            /// does not parse and the id otherwise.
            /// </summary>
            public Int32 Send()
            {
                String apiURL = getAPIPath() + "/jobschedule/" + id.ToString() + "/Send";

                String response = PostRequest(apiURL, "send");
                try
                {
                    JObject o = JObject.Parse(response);
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)o["id"]);
                    }
                }
                catch (Exception)
                {
                    return -1;
                }

                return id;
            }

            /// <summary>
            /// The reason argument is only posted; the schedule's own reason property stays as it
            /// was.
            /// </summary>
            public Int32 Cancel(String reason)
            {
                String apiURL = getAPIPath() + "/jobschedule/" + id.ToString() + "/Cancel";

                // JsonConvert.ToString quotes and escapes the text, so a reason of He said "no" is
                // sent as {"reason":"He said \"no\""}. A null reason is sent as an empty string.
                String response = PostRequest(apiURL, "{\"reason\":" + JsonConvert.ToString(reason ?? "") + "}");
                try
                {
                    JObject o = JObject.Parse(response);
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((String)o["id"]);
                    }
                }
                catch (Exception)
                {
                    return -1;
                }

                return id;
            }

            /// <summary>
            /// Fetches the logs through getJobScheduleLogs and expects a top-level JSON array. The
            /// list keeps the array's order, and an empty array gives an empty list.
            /// </summary>
            public List<JobScheduleLog> getLogs()
            {
                List<JobScheduleLog> logsList = new List<JobScheduleLog>();

                String json = getJobScheduleLogs(id);

                JArray jarr = JArray.Parse(json);
                for (int i = 0; i < jarr.Count; i++)
                {
                    // Each element is cast to JObject, so an array holding anything other than
                    // objects throws InvalidCastException.
                    JObject logJson = (JObject)jarr[i];
                    // These fields are read without a wrapping root key, unlike the single-record
                    // reads above.
                    int? jLogId = getJSONObjectInt(logJson, "", "id");
                    int? jPersonnelId = getJSONObjectInt(logJson, "", "personnel_id");
                    int? jStatus = getJSONObjectInt(logJson, "", "status_id");
                    String jReason = getJSONObjectString(logJson, "", "reason");
                    DateTime jDateTime = getJSONObjectDateTime(logJson, "", "created");

                    JobScheduleLog jsl = new JobScheduleLog();

                    // A null int falls back to 0.
                    jsl.id = jLogId != null ? (int)jLogId : 0;
                    jsl.personnel_id = jPersonnelId != null ? (int)jPersonnelId : 0;
                    jsl.status_id = jStatus != null ? (int)jStatus : 0;
                    jsl.reason = jReason;
                    jsl.created = jDateTime;

                    logsList.Add(jsl);
                }

                return logsList;

            }

            /// <summary>
            /// Posts the log to "/jobschedule/{id}/logs" and writes the outcome into newLog.id as
            /// well as returning it.
            /// </summary>
            public int addLog(JobScheduleLog newLog)
            {
                String apiURL = getAPIPath() + "/jobschedule/" + id + "/logs";

                String response = PostRequest(apiURL, newLog.asJSON());
                try
                {
                    JObject o = JObject.Parse(response);
                    if (o["Success"] != null)
                    {
                        // Unlike the Save methods, the reply id is taken whether or not the log
                        // already had one. A reply without "Success" leaves newLog.id as it was.
                        newLog.id = Convert.ToInt32((String)o["id"]);
                    }
                }
                catch (Exception)
                {
                    // A reply that does not parse marks the log with -1, so the caller's object
                    // carries the failure too.
                    newLog.id = -1;
                }

                return newLog.id;

            }
        }


        /// <summary>
        /// One status entry in a schedule's history, as built by getLogs or posted by addLog.
        /// </summary>
        public class JobScheduleLog
        {
            public Int32 id { get; set; }
            public Int32 personnel_id { get; set; }
            public Int32 status_id { get; set; }
            public String reason { get; set; }
            public DateTime created { get; set; }

            /// <summary>
            /// Starts reason as empty so asJSON does not post a null reason. created stays at
            /// MinValue and is sent as null.
            /// </summary>
            public JobScheduleLog()
            {
                reason = String.Empty;
            }

            /// <summary>
            /// Only status_id, reason and created are sent. The personnel_id and id set on the log
            /// are never posted.
            /// </summary>
            public String asJSON()
            {
                JObject o = new JObject(new JProperty("JobScheduleLog",
                    new JObject(
                        new JProperty("status_id", status_id),
                        new JProperty("reason", reason),
                        new JProperty("created", created.Equals(DateTime.MinValue) ? null : created.ToString("yyyy-MM-dd HH:mm:ss"))
                    )));
                return o.ToString();
            }

        }

        public partial class JobReport
        {
            /// <summary>
            /// client_id and status are private, so they can only be filled by the JObject
            /// constructor.
            /// </summary>
            public Int32 id { get; set; }
            public string external_ref { get; set; }
            public Int32 job_id { get; set; }
            public Int32 job_schedule_id { get; set; }
            private Int32 client_id { get; set; }
            public Int32 personnel_id { get; set; }
            private Int32 status { get; set; }
            public string job_progress { get; set; }
            public Int32 job_completed { get; set; }
            public string name { get; set; }
            public Int32 pdf_report_status { get; set; }
            public DateTime pdf_report_updated { get; set; }
            public Int32 email_status { get; set; }
            public DateTime email_status_updated { get; set; }
            public DateTime created { get; set; }
            public List<JobReportItem> jobReportItems { get; set; }
            public List<JobReportEquipment> jobReportEquipments { get; set; }
            public List<FormBuilder> additionalForms { get; set; }

            /// <summary>
            /// The three lists stay null here, whereas the JObject constructor sets them to empty
            /// lists.
            /// </summary>
            public JobReport()
            {

            }

            /// <summary>
            /// Reads the report's scalar fields under the "JobReport" key. The item, equipment and
            /// form lists start empty and are not read from values.
            /// </summary>
            public JobReport(JObject values)
            {
                id = getJSONObjectInt(values, "JobReport", "id");
                external_ref = getJSONObjectString(values, "JobReport", "external_ref");
                job_id = getJSONObjectInt(values, "JobReport", "job_id");
                job_schedule_id = getJSONObjectInt(values, "JobReport", "job_schedule_id");
                client_id = getJSONObjectInt(values, "JobReport", "client_id");
                personnel_id = getJSONObjectInt(values, "JobReport", "personnel_id");
                status = getJSONObjectInt(values, "JobReport", "status");
                job_progress = getJSONObjectString(values, "JobReport", "job_progress");
                job_completed = getJSONObjectInt(values, "JobReport", "job_completed");
                name = getJSONObjectString(values, "JobReport", "name");
                email_status = getJSONObjectInt(values, "JobReport", "email_status");
                email_status_updated = getJSONObjectDateTime(values, "JobReport", "email_status_updated");
                pdf_report_status = getJSONObjectInt(values, "JobReport", "pdf_report_status");
                pdf_report_updated = getJSONObjectDateTime(values, "JobReport", "pdf_report_updated");
                status = getJSONObjectInt(values, "JobReport", "status");
                created = getJSONObjectDateTime(values, "JobReport", "created");

                jobReportItems = new List<JobReportItem>();
                jobReportEquipments = new List<JobReportEquipment>();
                additionalForms = new List<FormBuilder>();

            }

        }
        
    }

}
