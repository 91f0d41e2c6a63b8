/*
 * Wraps the service's REST endpoints as static lookups and turns some of their JSON replies into
 * model objects. Each low-level lookup joins getAPIPath() with a resource path, calls GetRequest
 * and compares the reply text with errorRecordNotFound. On a match, every lookup throws
 * RallatiaObjectNotFoundException except listnewJobReportsAuditLogID, which returns null. The
 * public list builders parse a reply with JArray.Parse, cast each element to JObject and build one
 * model per element; six of the nine keep only records whose status reads 0. getJobChanges reads
 * the audit-log lookup into JobChange objects, and the job report PDF lookups retry an empty reply
 * twice, with growing pauses, before checking it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading;

namespace MiroVio
{
    public partial class CalneVik
    {
        /// <summary>
        /// Builds one JobChange per audit-log entry newer than the given ID. The result keeps the
        /// service's order, and it is empty when the array is empty or no entry is newer.
        /// </summary>
        public static List<JobChange> getJobChanges(int lastNewReportAuditLogID)
        {
            List<JobChange> jcL = new List<JobChange>();
            // listnewJobReportsAuditLogID turns the not-found reply into null instead of throwing,
            // so the check below gives an empty list rather than an exception.
            string json = listnewJobReportsAuditLogID(lastNewReportAuditLogID);
            if (json == null) return jcL;
            // JArray.Parse throws if the text is not a JSON array, and the JObject cast below
            // throws for any element that is not an object; neither is caught, so one bad element
            // loses the whole batch.
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                JobChange jc = new JobChange();
                // id and record_id have no guard: Newtonsoft's explicit int conversion throws when
                // the property is missing or holds JSON null, and that ends the whole call.
                jc.id = (int)jo["id"];
                // When user_id or personnel_id is missing or null, the cast throws and the catch
                // stores 0. A 0 in these two fields can therefore mean either a real 0 or no
                // value.
                try
                {
                    jc.user_id = (int)jo["user_id"];
                }
                catch (Exception)
                {
                    jc.user_id = 0;
                }
                try
                {
                    jc.personnel_id = (int)jo["personnel_id"];
                }
                catch (Exception)
                {
                    jc.personnel_id = 0;
                }
                jc.record_id = (int)jo["record_id"];
                // String casts on a missing or null property give null instead of throwing, so
                // type and value can be null here; a null type just fails the JobStatus test
                // below.
                jc.type = (string)jo["type"];
                jc.value = (string)jo["value"];
                // Reason code and text are read only for JobStatus entries; for every other type
                // they keep the value a new JobChange starts with.
                if (jc.type == "JobStatus")
                {
                    jc.reasoncode = (string)jo["reasoncode"];
                    jc.reasontext = (string)jo["reasontext"];
                }

                jcL.Add(jc);
            }
            return jcL;
        }

        /*****************************
         * HTTP Request and Response.........
         ******************************/

        private static string getContact(string external_ref)
        {
            // The path ends in a fixed /extref/X segment. The reference itself is not put in the
            // URL; it reaches GetRequest as a second argument.
            string url = getAPIPath() + "/contact/extref/X";
            string result = GetRequest(url, external_ref);
            // The not-found case is found by string equality with errorRecordNotFound. Any other
            // reply text is returned unchanged for the caller to parse.
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Equipment Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        private static string getEquipmentTask(int equipmentTaskID)
        {
            // For an ID of 15 this requests getAPIPath() + "/equipmenttask/15"; the jobtask and
            // sitetask lookups below build their paths the same way.
            string url = getAPIPath() + "/equipmenttask/" + equipmentTaskID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("EquipmentTask ID:" + equipmentTaskID.ToString() + " Not Found");
            return result;
        }

        private static string getJobTask(int jobTaskID)
        {
            string url = getAPIPath() + "/jobtask/" + jobTaskID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("JobTask ID:" + jobTaskID.ToString() + " Not Found");
            return result;
        }

        private static string getSiteTask(int siteTaskID)
        {
            string url = getAPIPath() + "/sitetask/" + siteTaskID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("SiteTask ID:" + siteTaskID.ToString() + " Not Found");
            return result;
        }

        private static string getJob(string external_ref)
        {
            // Same pattern as getContact: a fixed /extref/X path, with the reference passed
            // separately to GetRequest.
            string url = getAPIPath() + "/job/extref/X";
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        /// <summary>
        /// This is a job lookup by numeric ID. A not-found answer raises
        /// RallatiaObjectNotFoundException with the ID in the message.
        /// </summary>
        private static string getJob(int jobID)
        {
            // For jobID 42 the path is getAPIPath() + "/job/42". The lookups that follow add
            // /reports, /schedules, /equipment, /extra, /answer or /partstofit to this same base.
            string url = getAPIPath() + "/job/" + jobID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job ID:" + jobID.ToString() + " Not Found");
            return result;
        }

        private static string getJobReports(int jobID)
        {
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/reports";
            string result = GetRequest(url);
            // The message names the sub-resource, so it tells which of the per-job lookups got the
            // not-found reply.
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job ID:" + jobID.ToString() + " Job Reports Not Found");
            return result;
        }

        private static string getJobSchedules(int jobID)
        {
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/schedules";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job ID:" + jobID.ToString() + " Job Schedules Not Found");
            return result;
        }

        private static string getJobEquipments(int jobID)
        {
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/equipment";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job ID:" + jobID.ToString() + " Job Equipments Not Found");
            return result;
        }

        private static string getJobExtra(int jobID)
        {
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/extra";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job ID:" + jobID.ToString() + " JobExtra Not Found");
            return result;
        }

        private static string getJobAnswer(int jobID)
        {
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/answer";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job ID:" + jobID.ToString() + " JobAnswer Not Found");
            return result;
        }

        private static string getJobPartsToFit(int jobID)
        {
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/partstofit";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job ID:" + jobID.ToString() + " PartsToFit Not Found");
            return result;
        }

        private static string getJobPriorities()
        {
            // Takes no key. All job priorities come from one request, and a not-found reply still
            // throws instead of giving an empty result.
            string url = getAPIPath() + "/jobpriorities";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Priorities Not Found");
            return result;
        }

        private static string getJobTypes()
        {
            // getJobTypeList parses this reply as a JSON array of job type objects.
            string url = getAPIPath() + "/jobtypes";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Types Not Found");
            return result;
        }

        private static string getJobType(int id)
        {
            // The int is joined straight into the path, so id 3 requests /jobtype/3, the same as
            // the ToString() form used elsewhere.
            string url = getAPIPath() + "/jobtype/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Type ID:" + id + " Not Found");
            return result;
        }

        private static string getJobType(string external_ref)
        {
            // Unlike the /extref/X lookups, this one escapes the reference into the path with
            // Uri.EscapeDataString, so "A/B 1" becomes A%2FB%201. It also passes the raw reference
            // to GetRequest.
            string url = getAPIPath() + "/jobtype/extref/" + Uri.EscapeDataString(external_ref);
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Type Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        private static string getWorkbook(int id)
        {
            string url = getAPIPath() + "/workbook/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workbook ID:" + id + " Not Found");
            return result;
        }

        private static string getWorkbook(string external_ref)
        {
            // Fixed /extref/X path; the workbook reference travels only as the second GetRequest
            // argument.
            string url = getAPIPath() + "/workbook/extref/X";
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workbook Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        private static string getWorkbookWorkbookCodes(int workbookID)
        {
            // workbookID 5 requests /workbook/5/codes. The single-code lookup below uses
            // /workbook/5/code/ followed by the code.
            string url = getAPIPath() + "/workbook/" + workbookID.ToString() + "/codes";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workbook ID:" + workbookID.ToString() + " Not Found");
            return result;
        }

        private static string getWorkbookWorkbookCode(int workbookID, string code)
        {
            string url = getAPIPath() + "/workbook/" + workbookID.ToString() + "/code/" + code;
            string result = GetRequest(url);
            // The message carries both the workbook ID and the code, so a failure can be traced to
            // the pair.
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workbook ID:" + workbookID.ToString() + " Code: " + code + " Not Found");
            return result;
        }

        private static string getWorkbookcode(string external_ref)
        {
            // Same /extref/X form as the other plain external-reference lookups.
            string url = getAPIPath() + "/workbookcode/extref/X";
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workbook Code Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        private static string getWorkbookcode(int id)
        {
            string url = getAPIPath() + "/workbookcode/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workbookcode ID:" + id + " Not Found");
            return result;
        }

        private static string getWorklocation(int id)
        {
            string url = getAPIPath() + "/worklocation/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Worklocation ID:" + id + " Not Found");
            return result;
        }

        private static string getWorklocations()
        {
            // getWorklocationList parses this reply and keeps only entries whose status is 0.
            string url = getAPIPath() + "/worklocations";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Worklocations Not Found");
            return result;
        }

        private static string getWorkflow(int id)
        {
            string url = getAPIPath() + "/workflow/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workflow ID:" + id + " Not Found");
            return result;
        }

        private static string getWorkflow(string external_ref)
        {
            // Escaped extref form: the reference goes into the path through Uri.EscapeDataString
            // and is also passed to GetRequest.
            string url = getAPIPath() + "/workflow/extref/" + Uri.EscapeDataString(external_ref);
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Workflow Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        private static string getWorkSection(int id)
        {
            string url = getAPIPath() + "/worksection/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("WorkSection ID:" + id + " Not Found");
            return result;
        }

        private static string getWorkSection(string external_ref)
        {
            // Same escaped extref form as the workflow and job type lookups.
            string url = getAPIPath() + "/worksection/extref/" + Uri.EscapeDataString(external_ref);
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("WorkSection Ext Ref:" + external_ref + " Not Found");
            return result;
        }


        private static string getReportQuestion(int id)
        {
            string url = getAPIPath() + "/reportquestion/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("ReportQuestion ID:" + id + " Not Found");
            return result;
        }

        private static string getReportQuestion(string external_ref)
        {
            // Escaped extref form, matching the entity question lookup below.
            string url = getAPIPath() + "/reportquestion/extref/" + Uri.EscapeDataString(external_ref);
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("ReportQuestion Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        private static string getEntityQuestion(int id)
        {
            string url = getAPIPath() + "/entityquestion/" + id;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("EntityQuestion ID:" + id + " Not Found");
            return result;
        }

        private static string getEntityQuestion(string external_ref)
        {
            // Escaped extref form. getEntityQuestionList reads entity questions through
            // getEntityQuestions instead of this lookup.
            string url = getAPIPath() + "/entityquestion/extref/" + Uri.EscapeDataString(external_ref);
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("EntityQuestion Ext Ref:" + external_ref + " Not Found");
            return result;
        }

        /*****************************
        * Higher Level Entities
        ******************************/

        public static List<Customer> getCustomerList()
        {
            List<Customer> customerList = new List<Customer>();
            string json = getCustomers();
            // JArray.Parse needs a JSON array; an empty array gives an empty list, and an element
            // that is not an object makes the cast below throw.
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                // Only records whose status reads 0 are kept. getJSONObjectInt gets the entity
                // name along with the field name. For statuses [0, 1, 0], the list holds the first
                // and third customers, in reply order.
                if (getJSONObjectInt(jo, "Customer", "status") == 0)
                {
                    Customer customer = new Customer(jo);
                    customerList.Add(customer);
                }
            }
            return customerList;
        }
        public static List<Contact> getContactList()
        {
            List<Contact> contactList = new List<Contact>();
            string json = getContacts();
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                // Same status-0 filter as customers, with Contact as the entity name.
                if (getJSONObjectInt(jo, "Contact", "status") == 0)
                {
                    Contact contact = new Contact(jo);
                    contactList.Add(contact);
                }
            }
            return contactList;
        }
        public static List<Site> getSiteList()
        {
            List<Site> siteList = new List<Site>();
            string json = getSites();
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                // Same status-0 filter, with Site as the entity name.
                if (getJSONObjectInt(jo, "Site", "status") == 0)
                {
                    Site site = new Site(jo);
                    siteList.Add(site);
                }
            }
            return siteList;
        }


        public static List<Equipment> getEquipmentList()
        {
            List<Equipment> EquipmentList = new List<Equipment>();
            string json = getEquipments();
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                if (getJSONObjectInt(jo, "Equipment", "status") == 0)
                {
                    // Each kept element is built with false as the second constructor argument.
                    Equipment equipment = new Equipment(jo, false);
                    EquipmentList.Add(equipment);
                }
            }
            return EquipmentList;
        }

        public static List<EquipmentAttribute> getEquipmentAttributeList()
        {
            List<EquipmentAttribute> EquipmentAttributeList = new List<EquipmentAttribute>();
            string json = getEquipmentAttributes();
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                // The attribute object is created for every element, but only elements with status
                // 0 are filled in and added; the rest are dropped.
                EquipmentAttribute equipmentAttribute = new EquipmentAttribute();
                if (getJSONObjectInt(jo, "EquipmentAttribute", "status") == 0)
                {
                    equipmentAttribute.id = getJSONObjectInt(jo, "EquipmentAttribute", "id");
                    equipmentAttribute.external_ref = getJSONObjectString(jo, "EquipmentAttribute", "external_ref");
                    equipmentAttribute.field_name = getJSONObjectString(jo, "EquipmentAttribute", "field_name");
                    equipmentAttribute.field_type = getJSONObjectString(jo, "EquipmentAttribute", "field_type");
                    equipmentAttribute.cake_params = getJSONObjectString(jo, "EquipmentAttribute", "cake_params");
                    equipmentAttribute.created = getJSONObjectDateTime(jo, "EquipmentAttribute", "created");
                    equipmentAttribute.modified = getJSONObjectDateTime(jo, "EquipmentAttribute", "modified");
                    // If the new object has no options list yet, one is made here, so the appends
                    // below never meet a null list.
                    if (equipmentAttribute.options == null) equipmentAttribute.options = new List<string>();
                    // The options property is optional. When present, it is cast to JArray and
                    // each element's ToString() is appended in order, so ["a","b"] gives options a
                    // and b. When absent, the list stays empty.
                    if (jo["options"] != null)
                    {
                        JArray ojarray = (JArray)jo["options"];
                        for (int j = 0; j < ojarray.Count; j++)
                        {
                            equipmentAttribute.options.Add(ojarray[j].ToString());
                        }
                    }
                    EquipmentAttributeList.Add(equipmentAttribute);
                }
            }
            return EquipmentAttributeList;
        }
        public static List<EquipmentType> getEquipmentTypeList()
        {
            List<EquipmentType> equipmentTypeList = new List<EquipmentType>();
            string json = getEquipmentTypes();
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                // Equipment types have no status filter: every element becomes an entry, with id,
                // external_ref, title and created read through the helpers under the EquipmentType
                // name.
                EquipmentType equipmentType = new EquipmentType();
                equipmentType.id = getJSONObjectInt(jo, "EquipmentType", "id");
                equipmentType.external_ref = getJSONObjectString(jo, "EquipmentType", "external_ref");
                equipmentType.title = getJSONObjectString(jo, "EquipmentType", "title");
                equipmentType.created = getJSONObjectDateTime(jo, "EquipmentType", "created");
                equipmentTypeList.Add(equipmentType);
            }
            return equipmentTypeList;
        }

        public static List<EntityQuestion> getEntityQuestionList(string entity_type)
        {
            List<EntityQuestion> entityQuestionList = new List<EntityQuestion>();
            // entity_type is handed to getEntityQuestions unchanged, and every element goes to the
            // EntityQuestion constructor with no status filter.
            string json = getEntityQuestions(entity_type);
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                EntityQuestion entityQuestion = new EntityQuestion(jo);
                entityQuestionList.Add(entityQuestion);
            }
            return entityQuestionList;
        }

        public static List<JobType> getJobTypeList()
        {
            List<JobType> jobTypeList = new List<JobType>();
            string json = getJobTypes();
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                // Job types are not filtered by status. Each element keeps its reply position, and
                // its six fields are read through the helpers under the JobType name.
                JobType jobType = new JobType();
                jobType.id = getJSONObjectInt(jo, "JobType", "id");
                jobType.name = getJSONObjectString(jo, "JobType", "name");
                jobType.bg_colour = getJSONObjectString(jo, "JobType", "bg_colour");
                jobType.colour = getJSONObjectString(jo, "JobType", "colour");
                jobType.code = getJSONObjectString(jo, "JobType", "code");
                jobType.external_ref = getJSONObjectString(jo, "JobType", "external_ref");
                jobTypeList.Add(jobType);
            }
            return jobTypeList;
        }
        private static string getJobTypeQuestionList(int jobTypeID)
        {
            // This lookup and getJobTypeQuestionIDs share the /jobtype/<id>/ prefix and the same
            // exception text, so the message alone does not show which of the two requests failed.
            string url = getAPIPath() + "/jobtype/" + jobTypeID.ToString() + "/questionlist";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Type ID:" + jobTypeID.ToString() + " Questions Not Found");
            return result;
        }

        private static string getJobTypeQuestionIDs(int jobTypeID)
        {
            string url = getAPIPath() + "/jobtype/" + jobTypeID.ToString() + "/questionids";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Type ID:" + jobTypeID.ToString() + " Questions Not Found");
            return result;
        }

        private static string getJobQuestion(int jobQuestionID)
        {
            string url = getAPIPath() + "/jobquestion/" + jobQuestionID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Question ID:" + jobQuestionID.ToString() + " Not Found");
            return result;
        }

        private static string getJobTypePostQuestionList(int jobTypeID)
        {
            // The schedule-question variants use the schedulequestionlist and schedulequestionids
            // endpoints under the same /jobtype/<id>/ prefix.
            string url = getAPIPath() + "/jobtype/" + jobTypeID.ToString() + "/schedulequestionlist";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Type ID:" + jobTypeID.ToString() + " Job Schedule Questions Not Found");
            return result;
        }

        public static List<Worklocation> getWorklocationList()
        {
            List<Worklocation> worklocationList = new List<Worklocation>();
            string json = getWorklocations();
            JArray jarray = JArray.Parse(json);
            int count = jarray.Count;
            for (int i = 0; i < count; i++)
            {
                JObject jo = (JObject)jarray[i];
                // Same status-0 filter as the other entity lists, with Worklocation as the entity
                // name.
                if (getJSONObjectInt(jo, "Worklocation", "status") == 0)
                {
                    Worklocation worklocation = new Worklocation(jo);
                    worklocationList.Add(worklocation);
                }
            }
            return worklocationList;
        }

        private static string getJobTypePostQuestionIDs(int jobTypeID)
        {
            string url = getAPIPath() + "/jobtype/" + jobTypeID.ToString() + "/schedulequestionids";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Type ID:" + jobTypeID.ToString() + " Job Schedule Questions Not Found");
            return result;
        }

        private static string getJobPostQuestion(int jobScheduleQuestionID)
        {
            // This requests the same /jobquestion/ endpoint as getJobQuestion; only the exception
            // text differs.
            string url = getAPIPath() + "/jobquestion/" + jobScheduleQuestionID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Schedule Question ID:" + jobScheduleQuestionID.ToString() + " Not Found");
            return result;
        }

        private static string getJobSchedule(int jobScheduleID)
        {
            string url = getAPIPath() + "/jobschedule/" + jobScheduleID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Schedule ID:" + jobScheduleID.ToString() + " Not Found");
            return result;
        }

        private static string getJobScheduleLogs(int jobScheduleID)
        {
            // For jobScheduleID 9 this requests /jobschedule/9/logs, the sub-path of the
            // single-schedule lookup above.
            string url = getAPIPath() + "/jobschedule/" + jobScheduleID.ToString() + "/logs";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Schedule ID:" + jobScheduleID.ToString() + " Logs Not Found");
            return result;
        }

        public static string listnewJobReportsAuditLogID(int lastAuditLogID)
        {
            // For lastAuditLogID 120 the path ends /listnewJobReportsAuditLogID/120. This lookup
            // does not throw on a not-found reply; it returns null, and getJobChanges turns that
            // into an empty list.
            string url = getAPIPath() + "/listnewJobReportsAuditLogID/" + lastAuditLogID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) return null;
            return result;
        }

        private static string getJobReport(int jobreportID)
        {
            string url = getAPIPath() + "/jobreport/" + jobreportID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobreportID.ToString() + " Not Found");
            return result;
        }

        private static string getJobReportItem(int jobreportitemID)
        {
            string url = getAPIPath() + "/jobreportitem/" + jobreportitemID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report Item ID:" + jobreportitemID.ToString() + " Not Found");
            return result;
        }

        private static string getJobReportUsingReportItem(int jobreportitemID)
        {
            // This reaches the parent report through the item's ID, so the exception names the
            // item ID, not a report ID.
            string url = getAPIPath() + "/jobreportitem/" + jobreportitemID.ToString() + "/jobreport";
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report Item ID:" + jobreportitemID.ToString() + " Not Found");
            return result;
        }

        private static string getJobReportPDF(int jobreportID, int formID)
        {
            // A formID of 0 means no form segment. jobreportID 42 with formID 0 requests
            // /jobreport/42/pdf, and with formID 7 it requests /jobreport/42/pdf/7.
            string url = getAPIPath() + "/jobreport/" + jobreportID.ToString() + "/pdf" + (formID == 0 ? "" : "/" + formID.ToString());
            string result = GetRequest(url);
            // An empty reply is retried after 5 seconds and, if still empty, once more after 10
            // seconds. A call can therefore block the calling thread for 15 seconds plus three
            // request times. A non-empty reply at any step skips the later waits.
            if (result == string.Empty)
            {
                Thread.Sleep(5000);
                result = GetRequest(url);
            }
            if (result == string.Empty)
            {
                Thread.Sleep(10000);
                result = GetRequest(url);
            }
            // The not-found check runs only on the last reply. The message includes the form ID
            // only when one was given.
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobreportID.ToString() + (formID == 0 ? "" : " Form ID:" + formID.ToString()) + " Not Found");
            return result;
        }

        private static string getExtraJobReportPDF(int jobreportID, int pdfGroupID)
        {
            // The numeric group ID is joined after /pdfs/, so report 42 and group 3 request
            // /jobreport/42/pdfs/3.
            string url = getAPIPath() + "/jobreport/" + jobreportID.ToString() + "/pdfs/" + pdfGroupID;
            string result = GetRequest(url);
            // Same two-step retry as getJobReportPDF: up to three requests, with 5 and then 10
            // seconds between them while the reply stays empty.
            if (result == string.Empty)
            {
                Thread.Sleep(5000);
                result = GetRequest(url);
            }
            if (result == string.Empty)
            {
                Thread.Sleep(10000);
                result = GetRequest(url);
            }
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobreportID.ToString() + " PDF Group ID: " + pdfGroupID + " Not Found");
            return result;
        }

        private static string getExtraJobReportPDF(int jobreportID, string pdfGroupExternalRef)
        {
            // The group reference is escaped into the path after /pdfs/extref/. The same
            // empty-reply retry as the other report PDF lookups follows.
            string url = getAPIPath() + "/jobreport/" + jobreportID.ToString() + "/pdfs/extref/" + Uri.EscapeDataString(pdfGroupExternalRef);
            string result = GetRequest(url);
            if (result == string.Empty)
            {
                Thread.Sleep(5000);
                result = GetRequest(url);
            }
            if (result == string.Empty)
            {
                Thread.Sleep(10000);
                result = GetRequest(url);
            }
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobreportID.ToString() + " PDF Group: " + pdfGroupExternalRef + " Not Found");
            return result;
        }

        private static string getJobPDF(int jobID, int formID)
        {
            // The path is built like getJobReportPDF's, with the same formID 0 rule, but under
            // /job/. An empty reply here is returned at once, with no retry.
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/pdf" + (formID == 0 ? "" : "/" + formID.ToString());
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobID.ToString() + (formID == 0 ? "" : " Form ID:" + formID.ToString()) + " Not Found");
            return result;
        }

        private static string getExtraJobPDF(int jobID, int pdfGroupID)
        {
            // Job-level counterpart of the report group PDF: /job/<id>/pdfs/<group>, requested
            // once.
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/pdfs/" + pdfGroupID;
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobID.ToString() + " PDF Group ID: " + pdfGroupID + " Not Found");
            return result;
        }

        private static string getExtraJobPDF(int jobID, string pdfGroupExternalRef)
        {
            // Escaped group reference under /job/<id>/pdfs/extref/, requested once with no retry.
            string url = getAPIPath() + "/job/" + jobID.ToString() + "/pdfs/extref/" + Uri.EscapeDataString(pdfGroupExternalRef);
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobID.ToString() + " PDF Group: " + pdfGroupExternalRef + " Not Found");
            return result;
        }

        private static string getJobReportAnswers(int jobreportID)
        {
            // The report ID goes after /jobreportanswers/ rather than under /jobreport/<id>/, so
            // this path differs from the other report lookups.
            string url = getAPIPath() + "/jobreportanswers/" + jobreportID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Job Report ID:" + jobreportID.ToString() + " Not Found");
            return result;
        }

        private static string getPersonnelDetail(int personnelDetailID)
        {
            // For ID 11 this requests /personneldetail/11; the overload below looks the record up
            // by external reference instead.
            string url = getAPIPath() + "/personneldetail/" + personnelDetailID.ToString();
            string result = GetRequest(url);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Personnel Detail ID:" + personnelDetailID.ToString() + " Not Found");
            return result;
        }

        private static string getPersonnelDetail(string external_ref)
        {
            // Fixed /extref/X path; the reference reaches GetRequest only as its second argument,
            // as in the contact, job, workbook and workbook code lookups.
            string url = getAPIPath() + "/personneldetail/extref/X";
            string result = GetRequest(url, external_ref);
            if (result == errorRecordNotFound) throw new RallatiaObjectNotFoundException("Personnel Detail Ext Ref:" + external_ref + " Not Found");
            return result;
        }
    }
}
