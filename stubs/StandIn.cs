// Stand-in of the field-service REST service that the MiroVio library calls. The real service
// can't be had here, so this is a plain in-memory HTTP service on 127.0.0.1, written from the
// library's own calls (shared/api-notes.md). Every answer comes from what was stored through
// calls; what only the service's other clients make goes in through Create, as they would.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServiceStandIn
{
    public partial class StandIn
    {
        public const string NotFound = "{\"Error\":\"Record was not found\"}";
        public const string NoRecords = "{\"Error\":\"No records found\"}";

        // record type (the lower-case path name) -> the wrapper its records are written under
        static readonly Dictionary<string, string> Wrappers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"customer","Customer"}, {"site","Site"}, {"contact","Contact"}, {"equipment","Equipment"},
            {"equipmenttype","EquipmentType"}, {"equipmentattribute","EquipmentAttribute"},
            {"equipmentattributevalue","EquipmentAttributeValue"}, {"masterequipment","MasterEquipment"},
            {"masterequipmentattributevalue","MasterEquipmentAttributeValue"},
            {"equipmenttypequestion","EquipmentTypeQuestion"}, {"equipmenttypesequipmentattribute","EquipmentTypesEquipmentAttribute"}, {"equipmenttask","EquipmentTask"},
            {"sitetask","SiteTask"}, {"jobtask","JobTask"}, {"formbuilder","FormBuilder"},
            {"job","Job"}, {"jobschedulequestion","JobScheduleQuestion"}, {"jobschedulelog","JobScheduleLog"}, {"auditlog","AuditLog"}, {"jobschedule","JobSchedule"}, {"jobanswer","JobAnswer"}, {"jobquestion","JobQuestion"},
            {"jobtype","JobType"}, {"jobreport","JobReport"}, {"jobpriority","JobPriority"},
            {"personneldetail","PersonnelDetail"}, {"personnellocation","PersonnelLocation"}, {"loneworker","LoneWorker"},
            {"stockmovement","StockMovement"}, {"productcode","ProductCode"}, {"promptoption","PromptOption"}, {"product","Product"}, {"store","Store"},
            {"prompttype","PromptType"}, {"timesheet","Timesheet"}, {"workflow","Workflow"},
            {"worksection","WorkSection"}, {"reportquestion","ReportQuestion"}, {"entityquestion","EntityQuestion"},
            {"workbook","Workbook"}, {"workbookcode","WorkbookCode"}, {"worklocation","Worklocation"},
        };

        // a field the service refuses to store empty, by record type
        static readonly Dictionary<string, string> Required = new Dictionary<string, string>
        {
            {"customer","name"}, {"site","name"}, {"contact","last_name"},
        };

        /// The first day of the timesheet week, the connector version that clients should run and
        /// that version's zip file: the service's own settings, given at start.
        public int TimesheetFirstDay = 1;
        public string ConnectorTargetVersion = "";
        public byte[] ConnectorZip = new byte[0];
        /// The connector version that a client last reported.
        public string ConnectorVersion;

        readonly int clientId;
        readonly string key;
        readonly Dictionary<string, SortedDictionary<int, JObject>> tables = new Dictionary<string, SortedDictionary<int, JObject>>();
        readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();
        HttpListener listener;
        Thread loop;

        public StandIn(int clientId, string key)
        {
            this.clientId = clientId;
            this.key = key;
        }

        /// Starts listening on 127.0.0.1; port 0 takes a free one. Returns the base URL.
        public string Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true };
            loop.Start();
            return "http://127.0.0.1:" + port;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                // the path and query as sent: Mono's Request.Url unescapes them (%23, %2F) before parsing
                string[] url = context.Request.RawUrl.Split(new[] { '?' }, 2);
                string reply;
                try { reply = Answer(context.Request.HttpMethod, url[0], HttpUtility.ParseQueryString(url.Length > 1 ? url[1] : ""), body); }
                catch (Exception e) { reply = Error(e.Message); }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// One request: checks the auth query, then routes the path from its first known resource name.
        public string Answer(string method, string path, NameValueCollection query, string body)
        {
            if (!Authorised(query["auth"])) return Error("Authentication failed");
            string[] all = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            int start = Array.FindIndex(all, s => Resource(s) != null);
            if (start < 0) return NotFound;
            string[] seg = all.Skip(start).ToArray();
            JToken data = null;
            if (!string.IsNullOrWhiteSpace(body))
            {
                try { data = JToken.Parse(body); } catch (JsonReaderException) { data = new JValue(body); }
            }
            lock (tables)
            {
                return Route(method.ToUpperInvariant(), seg, query, data);
            }
        }

        bool Authorised(string auth)
        {
            if (auth == null) return false;
            JObject a;
            try { a = JObject.Parse(auth); } catch (JsonReaderException) { return false; }
            // a timestamp more than ten minutes from the service's own clock is stale
            long timestamp;
            if (!long.TryParse((string)a["timestamp"], out timestamp) || Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - timestamp) > 600) return false;
            return (string)a["client_id"] == clientId.ToString() && (string)a["auth"] == Md5(key + (string)a["timestamp"]);
        }

        static string Md5(string input)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(input));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        // the record type a path segment names, singular or plural, or the segment of a special route
        static string Resource(string segment)
        {
            string s = segment.ToLowerInvariant();
            if (Wrappers.ContainsKey(s) || Specials.Contains(s)) return s;
            if (s.EndsWith("s") && Wrappers.ContainsKey(s.Substring(0, s.Length - 1))) return s.Substring(0, s.Length - 1);
            return null;
        }

        static readonly HashSet<string> Specials = new HashSet<string> { "findsite", "saveentityanswer", "prompttype", "prompts", "connectorversion", "jobpriorities", "jobreportanswers", "jobreportitem", "listnewjobreportsauditlogid" };

        // job schedule questions are job questions of their own wrapper: both are read at /jobquestion/{id}
        static string TableOf(string type)
        {
            return type == "jobschedulequestion" ? "jobquestion" : type;
        }

        // visit statuses after which a visit is no longer outstanding
        static readonly int[] Finished = { 9, 10, 14, 30, 31, 32, 33, 34, 35 };

        string Route(string method, string[] seg, NameValueCollection query, JToken data)
        {
            string first = seg[0].ToLowerInvariant();
            string type = Resource(first);
            bool plural = !Wrappers.ContainsKey(first) && !Specials.Contains(first);
            string special = Special(method, first, seg, query, data);
            if (special != null) return special;
            if (plural && seg.Length > 1) return Collection(method, type, seg.Skip(1).ToArray(), data);
            if (seg.Length == 1)
            {
                if (method == "POST" && plural) return Write(type, (JObject)data, 0);
                if (method == "GET" && plural) return List(All(type));
                return NotFound;
            }
            if (seg[1].Equals("extref", StringComparison.OrdinalIgnoreCase))
            {
                if (seg.Length == 2)
                {
                    JObject found = query["code"] != null ? FindCode(type, query["code"]) : Find(type, query["extref"]);
                    return found == null ? NotFound : new JObject(new JProperty(Wrappers[type], new JObject(new JProperty("id", Id(found))))).ToString();
                }
                JObject byRef = Find(type, query["extref"] ?? seg[2]);
                if (byRef == null) return NotFound;
                if (seg.Length == 3) return Read(type, byRef).ToString();
                return Child(method, type, Id(byRef), seg.Skip(3).ToArray(), data);
            }
            int id;
            if (!int.TryParse(seg[1], out id)) return NotFound;
            if (seg.Length == 2)
            {
                if (method == "POST") return Write(type, (JObject)data, id);
                if (method == "DELETE") return Remove(type, id);
                JObject record;
                return Table(type).TryGetValue(id, out record) ? Read(type, record).ToString() : NotFound;
            }
            if (Get(type, id) == null) return NotFound;
            return Child(method, type, id, seg.Skip(2).ToArray(), data);
        }

        // routes that are not a record type's own
        string Special(string method, string first, string[] seg, NameValueCollection query, JToken data)
        {
            switch (first)
            {
                case "findsite":
                    string[] keys = { "address_1", "address_2", "city", "county", "postcode" };
                    JObject site = All("site").FirstOrDefault(r => keys.All(k => string.Equals((string)Fields(r)[k] ?? "", query[k] ?? "", StringComparison.OrdinalIgnoreCase)));
                    return site == null ? NotFound : site.ToString();
                case "jobpriorities":
                    return new JObject(All("jobpriority").Select(r => new JProperty(Id(r).ToString(), Fields(r)["description"]))).ToString();
                case "jobreportanswers":
                    JObject report = Get("jobreport", int.Parse(seg[1]));
                    return report == null ? NotFound : report.ToString();
                case "jobreportitem":
                    JObject withItem = All("jobreport").FirstOrDefault(r => r["Answers"] is JObject items && items.Properties().Any(i => (string)i.Value["id"] == seg[1]));
                    return withItem == null ? NotFound : new JObject(new JProperty("JobReport", new JObject(new JProperty("id", Id(withItem))))).ToString();
                case "listnewjobreportsauditlogid":
                    List<JObject> newer = All("auditlog").Where(r => Id(r) > int.Parse(seg[1])).ToList();
                    return newer.Count == 0 ? NotFound : Bare("auditlog", newer);
                case "prompttype":
                    JObject promptType = PromptType(seg[1], seg[2]);
                    if (method == "GET") return promptType == null ? NotFound : promptType.ToString();
                    Fields((JObject)data)["module"] = seg[1];
                    Fields((JObject)data)["name"] = seg[2];
                    return Write("prompttype", (JObject)data, promptType == null ? 0 : Id(promptType));
                case "prompts":
                    JObject options = PromptType(seg[1], seg[2]);
                    if (options == null) return NotFound;
                    return new JArray(((JArray)Fields(options)["PromptOption"] ?? new JArray()).Select(o => new JObject(new JProperty("PromptOption", o)))).ToString();
                case "connectorversion":
                    if (seg.Length > 1) return new JObject(new JProperty("ZIP", Convert.ToBase64String(ConnectorZip))).ToString();
                    if (method == "GET") return new JObject(new JProperty("targetversion", ConnectorTargetVersion)).ToString();
                    ConnectorVersion = (string)data["versionnumber"];
                    return Success(0);
                case "saveentityanswer":
                    JObject owner = Get(seg[1].ToLowerInvariant(), int.Parse(seg[2]));
                    if (owner == null || Get("entityquestion", int.Parse(seg[3])) == null) return NotFound;
                    JObject answers = (JObject)(owner["EntityAnswer"] ?? (owner["EntityAnswer"] = new JObject()));
                    answers[seg[3]] = data["EntityAnswer"]["value"];
                    return Success(int.Parse(seg[2]));
            }
            return null;
        }

        // prompt types are named by their module and name
        JObject PromptType(string module, string name)
        {
            return All("prompttype").FirstOrDefault(r => (string)Fields(r)["module"] == module && (string)Fields(r)["name"] == name);
        }

        // /{types}/...: what is asked of a whole record type
        string Collection(string method, string type, string[] seg, JToken data)
        {
            switch (type + "/" + seg[0].ToLowerInvariant())
            {
                case "equipment/update":
                    foreach (JObject item in ((JArray)data).Children<JObject>())
                    {
                        JObject fields = (JObject)(item["Equipment"] ?? item);
                        if (Get("equipment", (int?)fields["id"] ?? 0) == null) return NotFound;
                        Store("equipment", new JObject(new JProperty("Equipment", fields)), (int)fields["id"]);
                    }
                    return Success(0);
                case "personneldetail/location":
                    return Bare("personnellocation", All("personnellocation"));
                case "personneldetail/loneworker":
                    return Bare("loneworker", All("loneworker"));
                case "personneldetail/jobs":
                    return new JArray(All("jobschedule").Select(Fields).Where(v => ((int?)v["personnel_id"] ?? 0) > 0).Select(v => new JObject(
                        new JProperty("personnel_detail_id", v["personnel_id"]), new JProperty("job_schedule_id", v["id"]),
                        new JProperty("job_id", v["job_id"]), new JProperty("status_id", v["status_id"])))).ToString();
                case "personneldetail/route":
                    return List(All("personneldetail").Where(r => (Fields(r)["routes"] as JArray ?? new JArray()).Any(o => (string)o["prompt_option_id"] == seg[1])));
                case "equipment/route":
                    return List(All("equipment").Where(r => (string)Fields(r)["route_id"] == seg[1]));
                case "timesheet/first_day":
                    return new JObject(new JProperty("first_day", TimesheetFirstDay)).ToString();
            }
            if (type == "timesheet") return List(All("timesheet").Where(r => (string)Fields(r)["date"] == seg[0]));
            if (type == "entityquestion") return List(All("entityquestion").Where(r => (string)Fields(r)["entity_type"] == seg[0]));
            if (type == "stockmovement") return Movements(int.Parse(seg[0]), data);
            return NotFound;
        }

        // stock movements into a store: an absolute one sets the product's level, a relative one adds to it
        string Movements(int storeId, JToken data)
        {
            JObject store = Get("store", storeId);
            if (store == null) return NotFound;
            JArray movements = data as JArray ?? new JArray(data);
            if (movements.Count == 0) return Error("No records changed");
            JObject levels = (JObject)(store["Levels"] ?? (store["Levels"] = new JObject()));
            foreach (JObject movement in movements.Children<JObject>())
            {
                JObject m = (JObject)movement["StockMovement"];
                string product = (string)m["product_id"];
                int qty = (int)m["qty"];
                levels[product] = (string)m["type"] == "absolute" ? qty : ((int?)levels[product] ?? 0) + qty;
                m["store_id"] = storeId;
                Store("stockmovement", movement, 0);
            }
            return Success(storeId);
        }

        // /{type}/{id}/{child}...: what is held under a record
        string Child(string method, string type, int id, string[] seg, JToken data)
        {
            string child = seg[0].ToLowerInvariant();
            switch (type + "/" + child)
            {
                case "customer/sites":
                    if (method == "GET") return List(All("site").Where(r => Linked(r, "customer_ids", id)));
                    int siteId = seg.Length > 1 ? int.Parse(seg[1]) : 0;
                    if (method == "DELETE")
                    {
                        return Unlink(Get("site", siteId), "customer_ids", id) ? Success(siteId) : NotFound;
                    }
                    string written = Write("site", (JObject)data, siteId);
                    int savedSite = Written(written);
                    if (savedSite > 0) Link(Get("site", savedSite), "customer_ids", id);
                    return written;
                case "site/customers":
                    return Bare("customer", All("customer").Where(c => Linked(Get(type, id), "customer_ids", Id(c))));
                case "site/contacts":
                    return Children(method, "contact", "site_id", id, data, Bare);
                case "site/equipments":
                    return Children(method, "equipment", "site_id", id, data, Bare);
                case "equipment/attributevalues":
                    return Values("equipmentattributevalue", "equipment_id", id);
                case "masterequipment/attributevalues":
                    return Values("masterequipmentattributevalue", "master_equipment_id", id);
                case "equipmenttype/equipmentattributes":
                    if (method != "DELETE") return Children(method, "equipmenttypesequipmentattribute", "equipment_type_id", id, data, (t, r) => List(r));
                    JObject link = Under("equipmenttypesequipmentattribute", "equipment_type_id", id).FirstOrDefault(r => (string)Fields(r)["equipment_attribute_id"] == seg[1]);
                    return link == null ? NotFound : Remove("equipmenttypesequipmentattribute", Id(link));
                case "equipmenttype/equipmenttypeattributes":
                    return List(TypeAttributes(id));
                case "equipmenttype/equipmentattributelist":
                    return Bare("equipmentattribute", TypeAttributes(id));
                case "equipmenttype/equipmenttypeandattributelist":
                    return new JObject(new JProperty("EquipmentType", new JObject(new JProperty("id", id))),
                        new JProperty("EquipmentAttribute", JArray.Parse(Bare("equipmentattribute", TypeAttributes(id))))).ToString();
                case "equipmenttype/equipmenttypequestions":
                    return Children(method, "equipmenttypequestion", "equipment_type_id", id, data, Grouped);
                case "equipmenttype/copy":
                    int from = int.Parse(seg[1]);
                    if (Get(type, from) == null) return NotFound;
                    Copy("equipmenttypesequipmentattribute", "equipment_type_id", from, id);
                    Copy("equipmenttypequestion", "equipment_type_id", from, id);
                    return Success(id);
                case "job/answer":
                    return List(Under("jobanswer", "job_id", id));
                case "job/equipment":
                    return new JArray(Posted(type, id, "Equipment").Select(e => new JObject(new JProperty("EquipmentJob", new JObject(
                        new JProperty("equipment_id", e["equipment_id"]), new JProperty("equipment_checked", e["value"]),
                        new JProperty("created_by_personnel_detail_id", 0), new JProperty("created_by_user_id", 0)))))).ToString();
                case "job/extra":
                    return new JArray(Posted(type, id, "JobExtra")).ToString();
                case "job/partstofit":
                    return new JArray(Posted(type, id, "PartsToFit")).ToString();
                case "job/cancel":
                    return Status(id, 8);
                case "job/setstatus":
                    return Status(id, int.Parse(seg[1]));
                case "job/cancelvisits":
                case "job/deletevisits":
                case "job/redownloadvisits":
                    Outstanding("job_id", id, v => true, child == "deletevisits", child == "cancelvisits" ? 10 : 2);
                    return Success(id);
                case "job/reports":
                    return List(Under("jobreport", "job_id", id));
                case "job/schedules":
                    return List(Under("jobschedule", "job_id", id));
                case "job/pdf":
                case "job/pdfs":
                case "jobreport/pdf":
                case "jobreport/pdfs":
                case "timesheet/pdf":
                    return new JObject(new JProperty("PDF", Convert.ToBase64String(Pdf(Wrappers[type] + " " + id + " " + string.Join(" ", seg), Fields(Get(type, id)))))).ToString();
                case "jobschedule/send":
                    Fields(Get(type, id))["status_id"] = 2;
                    return Success(id);
                case "jobschedule/cancel":
                    Fields(Get(type, id))["status_id"] = 10;
                    Fields(Get(type, id))["reason"] = data["reason"];
                    return Success(id);
                case "jobschedule/logs":
                    return Children(method, "jobschedulelog", "job_schedule_id", id, data, Bare);
                case "jobtype/questionlist":
                    return Children(method, "jobquestion", "job_type_id", id, data, Bare);
                case "jobtype/schedulequestionlist":
                    return Children(method, "jobschedulequestion", "job_type_id", id, data, Bare);
                case "jobtype/workflows":
                    return Grouped("workflow", Under("workflow", "job_type_id", id));
                case "jobtype/createdefaultworkflows":
                    Store("workflow", new JObject(new JProperty("Workflow", new JObject(new JProperty("job_type_id", id), new JProperty("name", "Default"), new JProperty("status", 0)))), 0);
                    return Success(id);
                case "jobtype/copyworkflow":
                    int fromType = int.Parse(seg[1]);
                    if (Get(type, fromType) == null) return NotFound;
                    Copy("workflow", "job_type_id", fromType, id);
                    return Success(id);
                case "jobtype/secondaryjobtypes":
                    if (method == "GET") return List(All(type).Where(t => Linked(Get(type, id), "secondary_ids", Id(t))));
                    int sub = int.Parse(seg[1]);
                    if (Get(type, sub) == null) return NotFound;
                    if (method == "POST") Link(Get(type, id), "secondary_ids", sub);
                    else if (!Unlink(Get(type, id), "secondary_ids", sub)) return NotFound;
                    return Success(sub);
                case "workflow/sections":
                    return Children(method, "worksection", "workflow_id", id, data, Grouped);
                case "worksection/questions":
                    return Children(method, "reportquestion", "work_section_id", id, data, Grouped);
                case "workbook/codes":
                    if (method == "GET") return Grouped("workbookcode", Under("workbookcode", "workbook_id", id));
                    foreach (JObject code in ((JArray)data["WorkbookCodes"]).Children<JObject>())
                    {
                        string codeWritten = Children(method, "workbookcode", "workbook_id", id, code, null);
                        if (Written(codeWritten) == 0) return codeWritten;
                    }
                    return Success(id);
                case "workbook/code":
                    if (method == "POST") return Children(method, "workbookcode", "workbook_id", id, data, null);
                    JObject byCode = Under("workbookcode", "workbook_id", id).FirstOrDefault(c => (string)Fields(c)["code"] == seg[1]);
                    return byCode == null ? NotFound : byCode.ToString();
                case "personneldetail/routes":
                    if (method == "GET") return (Fields(Get(type, id))["routes"] ?? new JArray()).ToString();
                    Fields(Get(type, id))["routes"] = data["PersonnelOption"];
                    return Success(id);
                case "personneldetail/location":
                case "personneldetail/reset_password":
                    Fields(Get(type, id)).Merge(data["PersonnelDetail"] ?? data);
                    if (data["location_poke"] != null) Fields(Get(type, id))["location_poked"] = Now();
                    return Success(id);
                case "personneldetail/lone_worker":
                    string lone = (string)data["lone_worker_enabled"] == "yes" ? "enabled" : (string)data["lone_worker_enabled"] == "no" ? "disabled"
                        : data["lone_worker_resettimer"] != null ? "timer reset" : "temporarily disabled";
                    JObject worker = Under("loneworker", "personnel_detail_id", id).FirstOrDefault();
                    Store("loneworker", new JObject(new JProperty("LoneWorker", new JObject(new JProperty("personnel_detail_id", id),
                        new JProperty("lone_status", lone), new JProperty("lone_timestamp", Now())))), worker == null ? 0 : Id(worker));
                    return Success(id);
                case "personneldetail/toggle_mobile_user":
                    Fields(Get(type, id))["mobile_user"] = (int)data;
                    return Success(id);
                case "personneldetail/cancelvisits":
                case "personneldetail/deletevisits":
                    Outstanding("personnel_id", id, v => seg.Length == 1 || (string)v["job_type_id"] == seg[1], child == "deletevisits", 10);
                    return Success(id);
                case "store/products":
                    if (method == "DELETE") Get(type, id).Remove("Levels");
                    return method == "DELETE" ? Success(id) : (Get(type, id)["Levels"] ?? new JObject()).ToString();
                case "store/product":
                    JToken level = Get(type, id)["Levels"]?[seg[1]];
                    return level == null ? NotFound : new JObject(new JProperty("product_id", int.Parse(seg[1])), new JProperty("qty", level)).ToString();
                case "timesheet/exported":
                    Fields(Get(type, id))["exported"] = 1;
                    Fields(Get(type, id))["export_date"] = Now();
                    return Success(id);
                case "equipment/tasks":
                case "site/tasks":
                case "job/tasks":
                    if (method == "POST") return Children(method, type + "task", type + "_id", id, data, null);
                    return Tasks(type, id, t => true);
                case "equipment/activetasks":
                case "site/activetasks":
                    return Tasks(type, id, t => !Complete(t));
                case "equipment/tasksbyextref":
                case "site/tasksbyextref":
                case "job/tasksbyextref":
                    return Tasks(type, id, t => (string)t["external_ref"] == seg[1]);
            }
            return NotFound;
        }

        // a list held by a foreign key: GET lists the children in the given shape, POST writes one under the parent
        string Children(string method, string childType, string key, int parentId, JToken data, Func<string, IEnumerable<JObject>, string> shape)
        {
            if (method == "GET") return shape(childType, Under(childType, key, parentId));
            JObject body = (JObject)data;
            body[Wrappers[childType]][key] = parentId;
            return Write(childType, body, (int?)body[Wrappers[childType]]["id"] ?? 0);
        }

        // an owner's visits that are not finished and pass the filter: deleted, or given the status
        void Outstanding(string key, int ownerId, Func<JObject, bool> which, bool delete, int status)
        {
            foreach (JObject visit in Under("jobschedule", key, ownerId).Where(v => !Finished.Contains((int?)Fields(v)["status_id"] ?? 0) && which(Fields(v))))
            {
                if (delete) Remove("jobschedule", Id(visit));
                else Fields(visit)["status_id"] = status;
            }
        }

        static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        // an array posted beside a record's wrapper, each item numbered
        IEnumerable<JObject> Posted(string type, int id, string name)
        {
            return (Get(type, id)[name] as JArray ?? new JArray()).Children<JObject>().Select((item, i) =>
            {
                JObject numbered = (JObject)item.DeepClone();
                numbered["id"] = i + 1;
                return numbered;
            });
        }

        // a job's status changes and the change feed says so
        string Status(int jobId, int status)
        {
            Fields(Get("job", jobId))["status_id"] = status;
            Audit("JobStatus", jobId, status.ToString());
            return Success(jobId);
        }

        void Audit(string kind, int recordId, string value)
        {
            Store("auditlog", new JObject(new JProperty("AuditLog", new JObject(new JProperty("type", kind), new JProperty("record_id", recordId),
                new JProperty("value", value), new JProperty("user_id", 0), new JProperty("personnel_id", 0), new JProperty("reasoncode", ""), new JProperty("reasontext", "")))), 0);
        }

        // stands in for the service's PDF renderer: a one-page PDF that prints the record's fields
        static byte[] Pdf(string title, JObject fields)
        {
            string text = title + ": " + string.Join(", ", fields.Properties().Select(p => p.Name + "=" + p.Value));
            string escaped = text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            string stream = "BT /F1 10 Tf 20 400 Td (" + escaped + ") Tj ET";
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        // the attributes attached to an equipment type, in their order
        IEnumerable<JObject> TypeAttributes(int typeId)
        {
            return All("equipmenttypesequipmentattribute").Select(Fields).Where(l => (int?)l["equipment_type_id"] == typeId)
                .OrderBy(l => (int?)l["order"] ?? 0).Select(l => Get("equipmentattribute", (int?)l["equipment_attribute_id"] ?? 0)).Where(a => a != null);
        }

        // an owner's tasks that pass the filter, or the service's "No records found"
        string Tasks(string ownerType, int ownerId, Func<JObject, bool> which)
        {
            List<JObject> tasks = Under(ownerType + "task", ownerType + "_id", ownerId).Where(t => which(Fields(t))).ToList();
            return tasks.Count == 0 ? NoRecords : List(tasks);
        }

        // a task is complete when its quantity is done, or when a task without quantity is ticked
        static bool Complete(JObject task)
        {
            double quantity = (double?)task["quantity"] ?? 0, done = (double?)task["quantity_done"] ?? 0;
            return (quantity > 0 && done >= quantity) || (quantity == 0 && done > 0);
        }

        // attribute values of an equipment or master equipment, bare, each with its attribute's reference
        string Values(string valueType, string key, int ownerId)
        {
            return new JArray(All(valueType).Select(Fields).Where(v => (int?)v[key] == ownerId).Select(v =>
            {
                JObject value = (JObject)v.DeepClone();
                JObject attribute = Get("equipmentattribute", (int?)v["equipment_attribute_id"] ?? 0);
                value["EquipmentAttribute"] = new JObject(new JProperty("external_ref", attribute == null ? v["external_ref"] : Fields(attribute)["external_ref"]));
                return value;
            })).ToString();
        }

        int NextId(string kind)
        {
            return lastIds[kind] = (lastIds.TryGetValue(kind, out int last) ? last : 0) + 1;
        }

        // items posted without an id get the next id of their kind
        void Number(JArray items, string kind)
        {
            if (items == null) return;
            foreach (JObject item in items.Children<JObject>().Where(i => ((int?)i["id"] ?? 0) == 0))
                item["id"] = NextId(kind);
        }

        // the answers posted with a job under "Question" become its job answers
        void StoreAnswers(int jobId, JObject job)
        {
            JArray posted = job["Question"] as JArray;
            if (posted == null) return;
            job.Remove("Question");
            foreach (JObject answer in posted.Children<JObject>())
            {
                answer["job_id"] = jobId;
                JObject same = Under("jobanswer", "job_id", jobId).FirstOrDefault(r => (int?)Fields(r)["job_question_id"] == (int?)answer["job_question_id"]);
                JObject question = Get("jobquestion", (int?)answer["job_question_id"] ?? 0);
                if (question != null) answer["external_ref"] = Fields(question)["external_ref"];
                Store("jobanswer", new JObject(new JProperty("JobAnswer", answer)), same == null ? 0 : Id(same));
            }
        }

        // the values posted inside an equipment or master equipment become records of their own
        void StoreValues(string type, int ownerId)
        {
            string valueType = type + "attributevalue", key = type == "equipment" ? "equipment_id" : "master_equipment_id";
            JObject owner = Fields(Get(type, ownerId));
            JArray posted = owner[Wrappers[valueType]] as JArray;
            if (posted == null) return;
            owner.Remove(Wrappers[valueType]);
            List<int> kept = new List<int>();
            foreach (JObject value in posted.Children<JObject>())
            {
                value[key] = ownerId;
                JObject same = All(valueType).FirstOrDefault(r => Id(r) == ((int?)value["id"] ?? -1)
                    || ((int?)Fields(r)[key] == ownerId && (int?)Fields(r)["equipment_attribute_id"] == (int?)value["equipment_attribute_id"]));
                kept.Add(Store(valueType, new JObject(new JProperty(Wrappers[valueType], value)), same == null ? 0 : Id(same)));
            }
            // the posted values are the owner's values now
            foreach (JObject dropped in Under(valueType, key, ownerId).Where(r => !kept.Contains(Id(r))))
                Table(valueType).Remove(Id(dropped));
        }

        // the records of a type whose key names the owner
        IEnumerable<JObject> Under(string type, string key, int ownerId)
        {
            return All(type).Where(r => (int?)Fields(r)[key] == ownerId);
        }

        static bool Linked(JObject record, string name, int id)
        {
            return record != null && record[name] is JArray ids && ids.Any(t => (int)t == id);
        }

        static void Link(JObject record, string name, int id)
        {
            if (!Linked(record, name, id)) ((JArray)(record[name] ?? (record[name] = new JArray()))).Add(id);
        }

        static bool Unlink(JObject record, string name, int id)
        {
            if (!Linked(record, name, id)) return false;
            ((JArray)record[name]).Where(t => (int)t == id).ToList().ForEach(t => t.Remove());
            return true;
        }

        // copies the records of one owner to another
        void Copy(string type, string key, int from, int to)
        {
            foreach (JObject record in Under(type, key, from))
            {
                JObject copy = (JObject)record.DeepClone();
                Fields(copy)[key] = to;
                Store(type, copy, 0);
            }
        }

        // ---- the store ----

        SortedDictionary<int, JObject> Table(string type)
        {
            type = TableOf(type);
            SortedDictionary<int, JObject> table;
            if (!tables.TryGetValue(type, out table)) tables[type] = table = new SortedDictionary<int, JObject>();
            return table;
        }

        public JObject Get(string type, int id)
        {
            JObject record;
            return Table(type).TryGetValue(id, out record) && record[Wrappers[type]] != null ? record : null;
        }

        public IEnumerable<JObject> All(string type)
        {
            return Table(type).Values.Where(r => r[Wrappers[type]] != null).ToList();
        }

        static JObject Fields(JObject record)
        {
            return (JObject)record.Properties().First(p => p.Value is JObject).Value;
        }

        static int Id(JObject record)
        {
            return (int)Fields(record)["id"];
        }

        JObject Find(string type, string extref)
        {
            return All(type).FirstOrDefault(r => extref != null && (string)Fields(r)["external_ref"] == extref);
        }

        // a product by its main code or one of its other codes
        JObject FindCode(string type, string code)
        {
            return All(type).FirstOrDefault(r => (string)Fields(r)["product_code"] == code || (r["ProductCode"] as JArray ?? new JArray()).Any(c => (string)c["product_code"] == code));
        }

        /// The create path of the service's other clients (the mobile app, the office): stores a
        /// record of the type under its wrapper and returns its id.
        public int Create(string type, JObject body)
        {
            lock (tables)
            {
                return Store(type, body, 0);
            }
        }

        // creates (id 0) or updates: an update merges the posted wrapper into the stored one and
        // replaces what else was posted beside it
        int Store(string type, JObject body, int id)
        {
            string wrapper = Wrappers[type];
            JObject record = id == 0 ? null : Get(type, id);
            if (record == null)
            {
                if (id == 0) id = NextId(TableOf(type));
                record = new JObject(new JProperty(wrapper, new JObject()));
                Table(type)[id] = record;
            }
            foreach (JProperty p in body.Properties())
            {
                if (p.Name == wrapper) ((JObject)record[wrapper]).Merge(p.Value, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                else record[p.Name] = p.Value.DeepClone();
            }
            record[wrapper]["id"] = id;
            if (type == "equipment" || type == "masterequipment") StoreValues(type, id);
            if (type == "job") StoreAnswers(id, record);
            if (type == "product") Number(record["ProductCode"] as JArray, "productcode");
            if (type == "prompttype") Number(record[wrapper]["PromptOption"] as JArray, "promptoption");
            if (type == "jobreport") Audit("JobReport", id, (string)record[wrapper]["job_id"]);
            // a master equipment's value is posted by itself with its owner as equipment_id
            if (type == "masterequipmentattributevalue") record[wrapper]["master_equipment_id"] = record[wrapper]["equipment_id"] = record[wrapper]["master_equipment_id"] ?? record[wrapper]["equipment_id"];
            return id;
        }

        string Write(string type, JObject body, int id)
        {
            if (body == null || !(body[Wrappers[type]] is JObject)) return Error("No " + Wrappers[type] + " given");
            if (id != 0 && Get(type, id) == null) return NotFound;
            string required;
            if (Required.TryGetValue(type, out required) && string.IsNullOrWhiteSpace((string)body[Wrappers[type]][required]))
                return new JObject(new JProperty("Error", "The record could not be saved"),
                    new JProperty("Fields", new JObject(new JProperty(required, new JArray("This field is required"))))).ToString();
            return Success(Store(type, body, id));
        }

        string Remove(string type, int id)
        {
            return Table(type).Remove(id) ? Success(id) : NotFound;
        }

        // a record as its loader reads it
        JObject Read(string type, JObject record)
        {
            if (type.EndsWith("equipmentattributevalue")) return Value(type, record);
            if (type != "product") return record;
            // a product's own code comes back as its main code, before the others
            JObject product = (JObject)record.DeepClone();
            JArray codes = new JArray(new JObject(new JProperty("id", 0), new JProperty("main_code", 1), new JProperty("product_code", Fields(record)["product_code"])));
            foreach (JToken code in record["ProductCode"] as JArray ?? new JArray()) codes.Add(code);
            product["ProductCode"] = codes;
            return product;
        }

        // an attribute value read by its id: with its attribute's reference and, for an equipment's
        // value, the link of the equipment's type to that attribute beside it
        JObject Value(string type, JObject record)
        {
            JObject value = (JObject)record.DeepClone(), fields = Fields(value);
            int attributeId = (int?)fields["equipment_attribute_id"] ?? 0;
            JObject attribute = Get("equipmentattribute", attributeId);
            if (attribute != null) fields["equipment_attribute_extref"] = Fields(attribute)["external_ref"];
            JObject equipment = type == "equipmentattributevalue" ? Get("equipment", (int?)fields["equipment_id"] ?? 0) : null;
            JObject link = equipment == null ? null : Under("equipmenttypesequipmentattribute", "equipment_type_id", (int?)Fields(equipment)["equipment_type_id"] ?? 0)
                .FirstOrDefault(l => (int?)Fields(l)["equipment_attribute_id"] == attributeId);
            if (link != null) value["EquipmentTypesEquipmentAttribute"] = Fields(link).DeepClone();
            return value;
        }

        static string List(IEnumerable<JObject> records)
        {
            return new JArray(records).ToString();
        }

        // records without their wrapper, with what was posted beside it
        static string Bare(string type, IEnumerable<JObject> records)
        {
            return new JArray(records.Select(r => (JObject)Fields(r).DeepClone())).ToString();
        }

        // records without their wrapper, listed under the wrapper's name
        static string Grouped(string type, IEnumerable<JObject> records)
        {
            return new JObject(new JProperty(Wrappers[type], JArray.Parse(Bare(type, records)))).ToString();
        }

        static int Written(string reply)
        {
            JObject o = JObject.Parse(reply);
            return o["Success"] != null ? (int)o["id"] : 0;
        }

        static string Success(int id)
        {
            return new JObject(new JProperty("Success", "Saved"), new JProperty("id", id.ToString())).ToString();
        }

        static string Error(string message)
        {
            return new JObject(new JProperty("Error", message)).ToString();
        }
    }
}
