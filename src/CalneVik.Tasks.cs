/*
 * Defines the task records kept against equipment, jobs and sites, and adds helpers to the
 * Equipment and MasterEquipment classes, all exchanging JSON with the API through the shared
 * request and getJSONObject helpers. Each task type is filled either by fetching its record by id
 * or from a JObject already taken out of a list reply, which is how the Equipment list methods
 * build their results. Save runs Validate and then posts asJSON to a collection path when id is 0
 * or to the item path otherwise, and it keeps the id the server returns; Delete sends a delete
 * request to the item path. An id of 0 marks a record not yet stored on the server. Setting a
 * MasterEquipment's equipment type brings its attributeValues list into line with that type's
 * attribute list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json.Linq;

namespace MiroVio
{
    public partial class CalneVik
    {

        public partial class Equipment
        {
            /// <summary>
            /// Fixed texts for an equipment check question and three answers to it; nothing in this
            /// file reads them.
            /// </summary>
            public class EquipmentStatus
            {
                public static String QUESTIONTEXT = "Equipment Checked?";
                public static String CHECKED = "Equipment has been checked.";
                public static String NOT_CHECKED = "Equipment has not been checked.";
                public static String REMOVED = "Equipment is no longer on premises.";
            }

            /// <summary>
            /// Serialises the Equipment fields under a single "Equipment" key, without any
            /// attribute values, and returns indented JSON text.
            /// </summary>
            public String asJSONnoAttributes()
            {
                // A DateTime left at DateTime.MinValue is sent as JSON null and any other date is
                // sent as "yyyy-MM-dd" with no time part. Both booleans are sent as 1 or 0, so
                // working_status true becomes "working_status": 1.
                JObject jsonData =
                    new JObject(
                        new JProperty("site_id", site_id),
                        new JProperty("equipment_type_id", equipment_type_id),
                        new JProperty("external_ref", external_ref),
                        new JProperty("title", title),
                        new JProperty("description", description),
                        new JProperty("serial_no", serial_no),
                        new JProperty("status", status),
                        new JProperty("created", created),
                        new JProperty("warranty_expiry", warranty_expiry.Equals(DateTime.MinValue) ? null : warranty_expiry.ToString("yyyy-MM-dd")),
                        new JProperty("next_service_due", next_service_due.Equals(DateTime.MinValue) ? null : next_service_due.ToString("yyyy-MM-dd")),
                        new JProperty("owner_type", owner_type),
                        new JProperty("owner_id", owner_id),
                        new JProperty("merged_into_id", merged_into_id),
                        new JProperty("route_id", route_id),
                        new JProperty("working_status", working_status ? 1 : 0),
                        new JProperty("hidden", hidden ? 1 : 0),
                        new JProperty("location_at_site", location_at_site)
                        );
                // An id of 0 leaves the "id" key out entirely, so an unsaved record is posted
                // without one.
                if (id!=0)
                    jsonData.Add(new JProperty("id", id));
                // Wrapping gives {"Equipment": {...}}, the shape the API's record replies also
                // use, going by the section names the parsing helpers are given.
                JObject newJsonData = new JObject(new JProperty("Equipment", jsonData));
                return newJsonData.ToString();

            }

            /// <summary>
            /// Posts the task to the nested path of this equipment and returns the task id the
            /// server assigns. The passed task object is updated in place, so after the call the
            /// caller's reference carries the new id.
            /// </summary>
            public int AddEquipmentTask(EquipmentTask newEquipmentTask)
            {
                // For equipment id 7 this gives "<api path>/equipment/7/tasks". The path uses this
                // equipment's id, not the task's equipment_id field.
                string url = getAPIPath() + "/equipment/" + id.ToString() + "/tasks";
                string result = PostRequest(url, newEquipmentTask.asJSON());
                try
                {
                    JObject data = JObject.Parse(result);
                    // Success is handled before Error, so a reply carrying both still copies the
                    // id into the task and then throws. The id arrives as a string, and a missing
                    // "id" converts to 0.
                    if (data["Success"] != null)
                    {
                        newEquipmentTask.id = Convert.ToInt32((string)data["id"]);
                    }

                    // The error details are turned into a ValidationFailureException, which the
                    // catch below passes on to the caller. The same happens to a parse failure of
                    // the reply.
                    if (data["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // Stays at the task's previous id, 0 for a new task, when the reply has neither
                // Success nor Error.
                return newEquipmentTask.id;
            }


            /// <summary>
            /// Builds one EquipmentTask per element of the JSON array returned for this equipment's
            /// active tasks. A null reply gives an empty list rather than null.
            /// </summary>
            public List<EquipmentTask> getActiveEquipmentTasks()
            {
                List<EquipmentTask> listOfEquipmentTasks = new List<EquipmentTask>();

                // Uses this equipment's id; the request and the meaning of "active" are decided by
                // getEquipmentActiveTasks.
                string result = getEquipmentActiveTasks(id);
                if (result != null)
                {
                    // The reply must be a JSON array. Each element must be an object, or the cast
                    // below throws InvalidCastException.
                    JArray tasks = JArray.Parse(result);

                    int taskcount = tasks.Count;
                    for (int taskidx = 0; taskidx < taskcount; taskidx++)
                    {
                        // Each element is handed to the JObject constructor, which reads the task
                        // fields under the "EquipmentTask" section name, so every element is
                        // expected to carry that wrapper.
                        JObject item = (JObject)tasks[taskidx];
                        EquipmentTask thisEquipmentTask = new EquipmentTask(item);
                        listOfEquipmentTasks.Add(thisEquipmentTask);
                    }

                }

                return listOfEquipmentTasks;

            }

            /// <summary>
            /// Same array-to-list conversion as getActiveEquipmentTasks, but for this equipment's
            /// tasks that match the given external reference. A null reply gives an empty list.
            /// </summary>
            public List<EquipmentTask> getEquipmentTasksByExtRef(string extref)
            {
                List<EquipmentTask> listOfEquipmentTasks = new List<EquipmentTask>();

                // The class name is written out because this instance method has the same name and
                // the same-named static helper needs the equipment id as well.
                string result = CalneVik.getEquipmentTasksByExtRef(id, extref);
                if (result != null)
                {
                    JArray tasks = JArray.Parse(result);

                    int taskcount = tasks.Count;
                    for (int taskidx = 0; taskidx < taskcount; taskidx++)
                    {
                        JObject item = (JObject)tasks[taskidx];
                        EquipmentTask thisEquipmentTask = new EquipmentTask(item);
                        listOfEquipmentTasks.Add(thisEquipmentTask);
                    }
                }

                return listOfEquipmentTasks;

            }

        }

        /// <summary>
        /// A task attached to one piece of equipment, counted by quantity against quantity_done.
        /// The JobTask and SiteTask classes below follow the same pattern for jobs and sites.
        /// </summary>
        public class EquipmentTask
        {
            public int id { get; set; }
            public int equipment_id { get; set; }
            public string text { get; set; }
            public double quantity { get; set; }
            public double quantity_done { get; set; }
            public string reference { get; set; }
            public int order { get; set; }
            public string external_ref { get; set; }
            /// <summary>
            /// status is private, so it can only come from the JSON constructors, and asJSON sends
            /// it back unchanged.
            /// </summary>
            private int status { get; set; }
            /// <summary>
            /// Builds an empty, unsaved task with id 0. equipment_id must be set to a positive
            /// value before Save, or Validate throws.
            /// </summary>
            public EquipmentTask()
            {
                id = 0;
                equipment_id = 0;
                text = "";
                quantity = 0;
                quantity_done = 0;
                reference = "";
                order = 0;
                external_ref = "";
                status = 0;
            }

            /// <summary>
            /// Fetches one task by id and fills every field from the "EquipmentTask" section of the
            /// reply. Any parse or conversion failure is rethrown from the constructor, so no
            /// half-filled object is returned.
            /// </summary>
            public EquipmentTask(int equipmentTaskID)
            {
                // A null or malformed reply makes JObject.Parse throw, which ends the constructor
                // through the catch below.
                string result = getEquipmentTask(equipmentTaskID);
                try
                {
                    JObject data = JObject.Parse(result);

                    id = getJSONObjectInt(data, "EquipmentTask", "id");
                    equipment_id = getJSONObjectInt(data, "EquipmentTask", "equipment_id");
                    text = getJSONObjectString(data, "EquipmentTask", "text");
                    // Both quantities are read as strings and parsed with double.Parse under the
                    // current culture. A value it cannot parse throws, so "2.5" and "2,5" are
                    // handled differently depending on the machine's locale.
                    quantity = double.Parse(getJSONObjectString(data, "EquipmentTask", "quantity"));
                    quantity_done = double.Parse(getJSONObjectString(data, "EquipmentTask", "quantity_done"));
                    reference = getJSONObjectString(data, "EquipmentTask", "reference");
                    order = getJSONObjectInt(data, "EquipmentTask", "order");
                    external_ref = getJSONObjectString(data, "EquipmentTask", "external_ref");
                    status = getJSONObjectInt(data, "EquipmentTask", "status");
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

            /// <summary>
            /// Fills the task from an object already parsed out of a list reply. No request is
            /// made, but the fields are read the same way as in the id constructor.
            /// </summary>
            public EquipmentTask(JObject values)
            {
                try
                {
                    // Reads the fields from the "EquipmentTask" section of the given object. An
                    // object without that wrapper may leave fields at whatever defaults the
                    // helpers return, which nothing here checks.
                    id = getJSONObjectInt(values, "EquipmentTask", "id");
                    equipment_id = getJSONObjectInt(values, "EquipmentTask", "equipment_id");
                    text = getJSONObjectString(values, "EquipmentTask", "text");
                    quantity = double.Parse(getJSONObjectString(values, "EquipmentTask", "quantity"));
                    quantity_done = double.Parse(getJSONObjectString(values, "EquipmentTask", "quantity_done"));
                    reference = getJSONObjectString(values, "EquipmentTask", "reference");
                    order = getJSONObjectInt(values, "EquipmentTask", "order");
                    external_ref = getJSONObjectString(values, "EquipmentTask", "external_ref");
                    status = getJSONObjectInt(values, "EquipmentTask", "status");
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

            /// <summary>
            /// Returns false when the reply cannot be parsed or read, or carries "Error"; any other
            /// parsed reply, even one without "Success", returns true.
            /// </summary>
            public bool Delete()
            {
                // Uses the singular item path, for example id 42 gives "<api
                // path>/equipmenttask/42", and sends an empty body.
                string url = getAPIPath() + "/equipmenttask/" + id.ToString();
                string result = DeleteRequest(url, "");
                try
                {
                    JObject data = JObject.Parse(result);
                    if (data["Error"] != null) return false;
                    if (data["Success"] != null)
                    {
                        // The reply's id is copied only when this object still has id 0.
                        if (this.id == 0)
                            this.id = Convert.ToInt32((string)data["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Checks run in order and stop at the first failure, which is thrown as
            /// ValidationFailureException with a JSON map of field name to messages. A true result
            /// means both checks passed.
            /// </summary>
            public bool Validate()
            {
                // 0 passes, because it marks a task not yet saved; only negative ids are rejected.
                if (id < 0)
                    throw new ValidationFailureException("{\r\n  \"id\": [\r\n    \"ID must be set\"\r\n  ]\r\n}");
                // A task must belong to a real equipment record, so 0 and negative values are
                // refused.
                if (equipment_id <= 0)
                    throw new ValidationFailureException("{\r\n  \"equipment_id\": [\r\n    \"ID must be set\"\r\n  ]\r\n}");

                return true;
            }

            /// <summary>
            /// Validate runs first, so an invalid task throws before any request is sent. On
            /// success this returns the task's id, which is newly assigned for a first save.
            /// </summary>
            public int Save()
            {
                Validate();

                // id 0 posts to the collection "/equipmenttasks" to create a record; id 42 posts
                // to "/equipmenttask/42" to update it. The same POST method is used for both.
                string url = getAPIPath() + (id==0?"/equipmenttasks":"/equipmenttask/" + id.ToString());
                string result = PostRequest(url, asJSON());
                try
                {
                    JObject data = JObject.Parse(result);
                    // The returned id is taken only on a first save, so an update keeps the id it
                    // already had.
                    if (data["Success"] != null)
                    {
                        if (id == 0)
                            id = Convert.ToInt32((string)data["id"]);
                    }

                    // Checked after Success, so a create reply that carries both still sets id
                    // before the exception is thrown.
                    if (data["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // For a new task whose reply lacked Success this is still 0, which callers can
                // test to see that nothing was stored.
                return id;
            }

            /// <summary>
            /// Sends every field, id included even when it is 0, under an "EquipmentTask" wrapper.
            /// Quantities go out as JSON numbers, not as strings the way the constructors read
            /// them.
            /// </summary>
            public string asJSON()
            {
                JObject jsonData = new JObject(new JProperty("EquipmentTask", new JObject(
                                                                                    new JProperty("id", id),
                                                                                    new JProperty("equipment_id", equipment_id),
                                                                                    new JProperty("text", text),
                                                                                    new JProperty("quantity", quantity),
                                                                                    new JProperty("quantity_done", quantity_done),
                                                                                    new JProperty("reference", reference),
                                                                                    new JProperty("order", order),
                                                                                    new JProperty("external_ref", external_ref),
                                                                                    new JProperty("status", status))
                                                                          ));

                return jsonData.ToString();
            }

            /// <summary>
            /// Completion depends on the kind of task: a counted task is complete once
            /// quantity_done reaches quantity, and a checkbox task is complete once quantity_done
            /// is above zero.
            /// </summary>
            public bool IsComplete
            {
                get
                {
                    // With quantity 3, quantity_done 3 or 4 is complete and 2 is not. With
                    // quantity 0, quantity_done 1 is complete and 0 is not. A negative quantity is
                    // never complete.
                    return (quantity > 0 && quantity_done >= quantity) || (quantity == 0 && quantity_done > 0);
                }
            }

            /// <summary>
            /// Only an exact quantity of 0 counts as a checkbox, matching the second branch of
            /// IsComplete.
            /// </summary>
            public bool IsCheckboxTask
            {
                get
                {
                    return quantity == 0;
                }
            }

        }

        /// <summary>
        /// A task on a job, which may also link to an equipment task or a site task and carries
        /// workbook code and work location ids.
        /// </summary>
        public class JobTask
        {
            public int id { get; set; }
            public int job_id { get; set; }
            /// <summary>
            /// The two link ids have private setters, so they are set only by the JSON
            /// constructors. asJSON does not include them, so Save never changes them on the
            /// server.
            /// </summary>
            public int equipment_task_id { get; private set; }
            public int site_task_id { get; private set; }
            public string text { get; set; }
            public double quantity { get; set; }
            public double quantity_done { get; set; }
            public string reference { get; set; }
            public int order { get; set; }
            public string external_ref { get; set; }
            private int status { get; set; }
            public int workbook_code_id { get; set; }
            public int worklocation_id { get; set; }
            /// <summary>
            /// Builds an unsaved task with every id at 0. Save needs job_id set to a positive value
            /// first.
            /// </summary>
            public JobTask()
            {
                id = 0;
                job_id = 0;
                site_task_id = 0;
                equipment_task_id = 0;
                workbook_code_id = 0;
                worklocation_id = 0;
                text = "";
                quantity = 0;
                quantity_done = 0;
                reference = "";
                order = 0;
                external_ref = "";
                status = 0;
            }

            /// <summary>
            /// Fetches one job task by id and fills it from the "JobTask" section of the reply,
            /// including both link ids. Parse failures, including double.Parse on the quantities,
            /// are rethrown.
            /// </summary>
            public JobTask(int JobTaskID)
            {
                string result = getJobTask(JobTaskID);
                try
                {
                    JObject data = JObject.Parse(result);

                    id = getJSONObjectInt(data, "JobTask", "id");
                    job_id = getJSONObjectInt(data, "JobTask", "job_id");
                    equipment_task_id = getJSONObjectInt(data, "JobTask", "equipment_task_id");
                    site_task_id = getJSONObjectInt(data, "JobTask", "site_task_id");
                    text = getJSONObjectString(data, "JobTask", "text");
                    quantity = double.Parse(getJSONObjectString(data, "JobTask", "quantity"));
                    quantity_done = double.Parse(getJSONObjectString(data, "JobTask", "quantity_done"));
                    reference = getJSONObjectString(data, "JobTask", "reference");
                    order = getJSONObjectInt(data, "JobTask", "order");
                    external_ref = getJSONObjectString(data, "JobTask", "external_ref");
                    status = getJSONObjectInt(data, "JobTask", "status");
                    workbook_code_id = getJSONObjectInt(data, "JobTask", "workbook_code_id");
                    worklocation_id = getJSONObjectInt(data, "JobTask", "worklocation_id");
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

            /// <summary>
            /// Fills the task from an already parsed object with a "JobTask" wrapper. No request is
            /// made.
            /// </summary>
            public JobTask(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "JobTask", "id");
                    job_id = getJSONObjectInt(values, "JobTask", "job_id");
                    equipment_task_id = getJSONObjectInt(values, "JobTask", "equipment_task_id");
                    site_task_id = getJSONObjectInt(values, "JobTask", "site_task_id");
                    text = getJSONObjectString(values, "JobTask", "text");
                    quantity = double.Parse(getJSONObjectString(values, "JobTask", "quantity"));
                    quantity_done = double.Parse(getJSONObjectString(values, "JobTask", "quantity_done"));
                    reference = getJSONObjectString(values, "JobTask", "reference");
                    order = getJSONObjectInt(values, "JobTask", "order");
                    external_ref = getJSONObjectString(values, "JobTask", "external_ref");
                    status = getJSONObjectInt(values, "JobTask", "status");
                    workbook_code_id = getJSONObjectInt(values, "JobTask", "workbook_code_id");
                    worklocation_id = getJSONObjectInt(values, "JobTask", "worklocation_id");
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

            /// <summary>
            /// Returns false when the reply cannot be parsed or carries "Error"; the reply's content
            /// is not otherwise checked.
            /// </summary>
            public bool Delete()
            {
                // With id 42 the request goes to "<api path>/jobtask/42" with an empty body.
                string url = getAPIPath() + "/jobtask/" + id.ToString();
                string result = DeleteRequest(url, "");
                try
                {
                    JObject data = JObject.Parse(result);
                    if (data["Error"] != null) return false;
                    if (data["Success"] != null)
                    {
                        if (this.id == 0)
                            this.id = Convert.ToInt32((string)data["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same rules as EquipmentTask.Validate, with job_id in place of equipment_id: id may
            /// be 0 but not negative, and job_id must be positive.
            /// </summary>
            public bool Validate()
            {
                if (id < 0)
                    throw new ValidationFailureException("{\r\n  \"id\": [\r\n    \"ID must be set\"\r\n  ]\r\n}");
                // The thrown JSON names the field "job_id", so a caller that shows errors by field
                // can attach the message to it.
                if (job_id <= 0)
                    throw new ValidationFailureException("{\r\n  \"job_id\": [\r\n    \"ID must be set\"\r\n  ]\r\n}");

                return true;
            }

            /// <summary>
            /// Validates, then creates the task or updates it, and returns the id. A first save
            /// stores the id from a Success reply, and an Error reply throws
            /// ValidationFailureException after that.
            /// </summary>
            public int Save()
            {
                Validate();

                // id 0 posts to "/jobtasks"; any other id posts to "/jobtask/{id}".
                string url = getAPIPath() + (id == 0 ? "/jobtasks" : "/jobtask/" + id.ToString());
                string result = PostRequest(url, asJSON());
                try
                {
                    JObject data = JObject.Parse(result);
                    if (data["Success"] != null)
                    {
                        if (id == 0)
                            id = Convert.ToInt32((string)data["id"]);
                    }

                    if (data["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return id;
            }
            /// <summary>
            /// Serialises the editable fields under "JobTask", including workbook_code_id and
            /// worklocation_id even when they are 0.
            /// </summary>
            public string asJSON()
            {
                JObject jsonData = new JObject(new JProperty("JobTask", new JObject(
                                                                                    new JProperty("id", id),
                                                                                    new JProperty("job_id", job_id),
                                                                                    new JProperty("text", text),
                                                                                    new JProperty("quantity", quantity),
                                                                                    new JProperty("quantity_done", quantity_done),
                                                                                    new JProperty("reference", reference),
                                                                                    new JProperty("order", order),
                                                                                    new JProperty("external_ref", external_ref),
                                                                                    new JProperty("status", status),
                                                                                    new JProperty("workbook_code_id", workbook_code_id),
                                                                                    new JProperty("worklocation_id", worklocation_id))
                                                                          ));

                return jsonData.ToString();
            }

            /// <summary>
            /// Same completion rule as EquipmentTask: quantity 5 needs quantity_done of at least 5,
            /// and quantity 0 needs any positive quantity_done.
            /// </summary>
            public bool IsComplete
            {
                get
                {
                    return (quantity > 0 && quantity_done >= quantity) || (quantity == 0 && quantity_done > 0);
                }
            }

            /// <summary>
            /// True only for quantity exactly 0.
            /// </summary>
            public bool IsCheckboxTask
            {
                get
                {
                    return quantity == 0;
                }
            }

        }


        /// <summary>
        /// A task attached to a site, with the same fields and save cycle as EquipmentTask but
        /// keyed by site_id and wrapped as "SiteTask".
        /// </summary>
        public class SiteTask
        {
            public int id { get; set; }
            public int site_id { get; set; }
            public string text { get; set; }
            public double quantity { get; set; }
            public double quantity_done { get; set; }
            public string reference { get; set; }
            public int order { get; set; }
            public string external_ref { get; set; }
            private int status { get; set; }
            /// <summary>
            /// Builds an unsaved task with id 0. site_id must be positive before Save.
            /// </summary>
            public SiteTask()
            {
                id = 0;
                site_id = 0;
                text = "";
                quantity = 0;
                quantity_done = 0;
                reference = "";
                order = 0;
                external_ref = "";
                status = 0;
            }

            /// <summary>
            /// Fetches one site task by id and fills it from the "SiteTask" section. A bad reply or
            /// an unparseable quantity throws out of the constructor.
            /// </summary>
            public SiteTask(int SiteTaskID)
            {
                string result = getSiteTask(SiteTaskID);
                try
                {
                    JObject data = JObject.Parse(result);

                    id = getJSONObjectInt(data, "SiteTask", "id");
                    site_id = getJSONObjectInt(data, "SiteTask", "site_id");
                    text = getJSONObjectString(data, "SiteTask", "text");
                    quantity = double.Parse(getJSONObjectString(data, "SiteTask", "quantity"));
                    quantity_done = double.Parse(getJSONObjectString(data, "SiteTask", "quantity_done"));
                    reference = getJSONObjectString(data, "SiteTask", "reference");
                    order = getJSONObjectInt(data, "SiteTask", "order");
                    external_ref = getJSONObjectString(data, "SiteTask", "external_ref");
                    status = getJSONObjectInt(data, "SiteTask", "status");
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

            /// <summary>
            /// Fills the task from an object already parsed, expected to carry a "SiteTask"
            /// wrapper. No request is made.
            /// </summary>
            public SiteTask(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "SiteTask", "id");
                    site_id = getJSONObjectInt(values, "SiteTask", "site_id");
                    text = getJSONObjectString(values, "SiteTask", "text");
                    quantity = double.Parse(getJSONObjectString(values, "SiteTask", "quantity"));
                    quantity_done = double.Parse(getJSONObjectString(values, "SiteTask", "quantity_done"));
                    reference = getJSONObjectString(values, "SiteTask", "reference");
                    order = getJSONObjectInt(values, "SiteTask", "order");
                    external_ref = getJSONObjectString(values, "SiteTask", "external_ref");
                    status = getJSONObjectInt(values, "SiteTask", "status");
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

            /// <summary>
            /// Returns false on an unparseable or "Error" reply.
            /// </summary>
            public bool Delete()
            {
                // With id 42 the request goes to "<api path>/sitetask/42" with an empty body.
                string url = getAPIPath() + "/sitetask/" + id.ToString();
                string result = DeleteRequest(url, "");
                try
                {
                    JObject data = JObject.Parse(result);
                    if (data["Error"] != null) return false;
                    if (data["Success"] != null)
                    {
                        if (this.id == 0)
                            this.id = Convert.ToInt32((string)data["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Requires site_id to be positive and id not negative (0 is a new task); the first
            /// failure is thrown as a JSON error map.
            /// </summary>
            public bool Validate()
            {
                if (id < 0)
                    throw new ValidationFailureException("{\r\n  \"id\": [\r\n    \"ID must be set\"\r\n  ]\r\n}");
                if (site_id <= 0)
                    throw new ValidationFailureException("{\r\n  \"site_id\": [\r\n    \"ID must be set\"\r\n  ]\r\n}");

                return true;
            }

            /// <summary>
            /// Validates, then creates or updates and returns the id. As in the other task types, a
            /// new id is kept only from a Success reply, and an Error reply throws.
            /// </summary>
            public int Save()
            {
                Validate();

                // id 0 posts to "/sitetasks"; any other id, for example 42, posts to
                // "/sitetask/42".
                string url = getAPIPath() + (id == 0 ? "/sitetasks" : "/sitetask/" + id.ToString());
                string result = PostRequest(url, asJSON());
                try
                {
                    JObject data = JObject.Parse(result);
                    if (data["Success"] != null)
                    {
                        if (id == 0)
                            id = Convert.ToInt32((string)data["id"]);
                    }

                    if (data["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(data));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return id;
            }
            /// <summary>
            /// Serialises every field under "SiteTask", including id 0 for an unsaved task and the
            /// private status.
            /// </summary>
            public string asJSON()
            {
                JObject jsonData = new JObject(new JProperty("SiteTask", new JObject(
                                                                                    new JProperty("id", id),
                                                                                    new JProperty("site_id", site_id),
                                                                                    new JProperty("text", text),
                                                                                    new JProperty("quantity", quantity),
                                                                                    new JProperty("quantity_done", quantity_done),
                                                                                    new JProperty("reference", reference),
                                                                                    new JProperty("order", order),
                                                                                    new JProperty("external_ref", external_ref),
                                                                                    new JProperty("status", status))
                                                                          ));

                return jsonData.ToString();
            }

            /// <summary>
            /// Counted tasks complete when quantity_done reaches quantity; checkbox tasks (quantity
            /// 0) complete when quantity_done is above 0.
            /// </summary>
            public bool IsComplete
            {
                get
                {
                    return (quantity > 0 && quantity_done >= quantity) || (quantity == 0 && quantity_done > 0);
                }
            }

            /// <summary>
            /// True only for quantity exactly 0.
            /// </summary>
            public bool IsCheckboxTask
            {
                get
                {
                    return quantity == 0;
                }
            }

        }


        public partial class MasterEquipment
        {
            /// <summary>
            /// Backing field for equipment_type_id. The id constructor writes it directly, so
            /// loading a record does not run the setter's fetch and rebuild.
            /// </summary>
            private int equipment_type_ID;
            public int id { get; set; }
            public string external_ref { get; set; }
            /// <summary>
            /// Assigning a type is more than a store: it fetches that type's attribute definitions
            /// and reshapes attributeValues to match them. Setting the same value again repeats the
            /// request.
            /// </summary>
            public int equipment_type_id {
                get
                {
                    return equipment_type_ID;
                }
                // Requires attributeValues to be non-null, as the parameterless constructor leaves
                // it. Set id first if new values should carry it, because they copy id at the
                // moment they are added.
                set
                {
                    equipment_type_ID = value;
                    // Collects the attribute definitions of the new type. A null reply leaves this
                    // list empty, and the pass below then removes every existing value.
                    List<EquipmentAttribute> possibleAttributes = new List<EquipmentAttribute>();
                    // The type's attributes arrive as a JSON array of plain objects, so fields are
                    // read with an empty section name.
                    string result = getEquipmentTypeAttributeList(value);
                    if (result != null)
                    {
                        JArray possibles = JArray.Parse(result);

                        int possibleValueCount = possibles.Count;
                        for (int possibleValueIdx = 0; possibleValueIdx < possibleValueCount; possibleValueIdx++)
                        {
                            JObject item = (JObject)possibles[possibleValueIdx];
                            EquipmentAttribute newAttr = new EquipmentAttribute();
                            newAttr.id = getJSONObjectInt(item, "", "id");
                            newAttr.external_ref = getJSONObjectString(item, "", "external_ref");
                            newAttr.field_name = getJSONObjectString(item, "", "field_name");
                            newAttr.field_type = getJSONObjectString(item, "", "field_type");
                            newAttr.cake_params = getJSONObjectString(item, "", "cake_params");
                            newAttr.created = getJSONObjectDateTime(item, "", "created");
                            newAttr.modified = getJSONObjectDateTime(item, "", "modified");

                            possibleAttributes.Add(newAttr);
                        }
                    }
                    //Removing attributes from the Equipment that aren't in the new attribute list
                    for (int j = attributeValues.Count - 1; j > -1; j--)
                    {
                        // Walks from the end so that RemoveAt does not shift entries that have not
                        // yet been visited. Values are matched to definitions by
                        // equipment_attribute_id against the definition's id.
                        MasterEquipmentAttributeValue existingValue = attributeValues[j];
                        if (!possibleAttributes.Exists(x => x.id == existingValue.equipment_attribute_id))
                            attributeValues.RemoveAt(j);
                    }

                    //Enuring that all the attributes in the Equipment Type exist in attribute list.
                    foreach(EquipmentAttribute theAttribute in possibleAttributes)
                    {
                        // Only attributes with no value yet get one, so values the type still
                        // defines keep their contents. New entries have no value and no id of
                        // their own.
                        if (!attributeValues.Exists(x => x.equipment_attribute_id == theAttribute.id))
                        {
                            MasterEquipmentAttributeValue newAttributeValue = new MasterEquipmentAttributeValue();
                            // Uses the equipment's current id, which is 0 for an unsaved record.
                            newAttributeValue.master_equipment_id = id;
                            newAttributeValue.equipment_attribute_id = theAttribute.id;
                            newAttributeValue.external_ref = theAttribute.external_ref;
                            // The definition's external_ref is copied into both the value's own
                            // external_ref and its equipment_attribute_extref.
                            newAttributeValue.equipment_attribute_extref = theAttribute.external_ref;
                            attributeValues.Add(newAttributeValue);
                        }
                    }
                }
            }
            public string title { get; set; }
            public string description { get; set; }
            public string serial_no { get; set; }
            private int status { get; set; }
            public DateTime created { get; set; }
            /// <summary>
            /// One value per attribute of the equipment type once the type setter has run. Loading
            /// by id replaces the whole list with the server's stored values.
            /// </summary>
            public List<MasterEquipmentAttributeValue> attributeValues { get; set; }

            /// <summary>
            /// Starts with an empty attribute list so that setting equipment_type_id later can
            /// reconcile against it.
            /// </summary>
            public MasterEquipment()
            {
                serial_no = string.Empty;
                attributeValues = new List<MasterEquipmentAttributeValue>();
            }

            /// <summary>
            /// Loads the record by id from the "MasterEquipment" section, then fetches its
            /// attribute values with a second request. Any failure in either step is rethrown.
            /// </summary>
            public MasterEquipment(int master_equipmentID)
            {
                string result = getMasterEquipment(master_equipmentID);
                try
                {
                    JObject data = JObject.Parse(result);

                    id = getJSONObjectInt(data, "MasterEquipment", "id");
                    // Writes the backing field so that no attribute definitions are fetched and
                    // the stored values below are not reshaped.
                    equipment_type_ID = getJSONObjectInt(data, "MasterEquipment", "equipment_type_id");
                    external_ref = getJSONObjectString(data, "MasterEquipment", "external_ref");
                    title = getJSONObjectString(data, "MasterEquipment", "title");
                    description = getJSONObjectString(data, "MasterEquipment", "description");
                    serial_no = getJSONObjectString(data, "MasterEquipment", "serial_no");
                    status = getJSONObjectInt(data, "MasterEquipment", "status");
                    created = getJSONObjectDateTime(data, "MasterEquipment", "created");
                    // Must follow the id assignment, because getAttributeValues requests values
                    // for the current id.
                    attributeValues = getAttributeValues();


                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }

            /// <summary>
            /// Returns a new list of this equipment's stored attribute values without assigning it
            /// to attributeValues; the caller decides whether to replace the list. A null reply
            /// gives an empty list.
            /// </summary>
            public List<MasterEquipmentAttributeValue> getAttributeValues()
            {
                List<MasterEquipmentAttributeValue> _attributeValues = new List<MasterEquipmentAttributeValue>();

                // Uses the current id, so for an unsaved record with id 0 the result depends on
                // what the server returns for 0.
                string result = getMasterEquipmentAttributeValues(id);
                if (result != null)
                {
                    JArray activeattributes = JArray.Parse(result);

                    int equipAttributesCount = activeattributes.Count;
                    for (int assignedIdx = 0; assignedIdx < equipAttributesCount; assignedIdx++)
                    {
                        JObject item = (JObject)activeattributes[assignedIdx];
                        MasterEquipmentAttributeValue theAttributeValue = new MasterEquipmentAttributeValue();
                        theAttributeValue.id = getJSONObjectInt(item, "", "id");
                        theAttributeValue.master_equipment_id = getJSONObjectInt(item, "", "master_equipment_id");
                        theAttributeValue.equipment_attribute_id = getJSONObjectInt(item, "", "equipment_attribute_id");
                        // The attribute's own external reference is read from a nested
                        // "EquipmentAttribute" section. The other fields are read from the top
                        // level of the item.
                        theAttributeValue.equipment_attribute_extref = getJSONObjectString(item, "EquipmentAttribute", "external_ref");
                        theAttributeValue.external_ref = getJSONObjectString(item, "", "external_ref");
                        theAttributeValue.value = getJSONObjectString(item, "", "value");
                        _attributeValues.Add(theAttributeValue);
                    }
                }

                return _attributeValues;
            }
        }

    }
}
