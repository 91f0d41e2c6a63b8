/*
 * Builds an in-memory job report from JSON fetched by report ID, then answers lookups against it.
 * The JobReport constructor reads the header fields from "JobReport". It then walks "Answers" into
 * JobReportItem objects, each holding answers, an optional form, work code values and part lists.
 * "Equipment" becomes JobReportEquipment objects holding answers, task answers and part lists, and
 * the ids in "Forms" become FormBuilder instances. Part lists are grouped by question text, so
 * part answers that share a question on one item or one piece of equipment add to a single
 * JobReportPartList. JobType loads its settings by external reference, by ID or from a parsed
 * JObject, and all three routes go through one assignJSON mapping.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroVio
{
    public partial class CalneVik
    {
        #region "Classes"
        public partial class JobReport
        {
            /// <summary>
            /// Fetches the report JSON with getJobReportAnswers and fills the object in one pass.
            /// The "Answers" section is optional, but "Equipment" and "Forms" are cast to arrays
            /// and counted with no null check, so the response is expected to contain both arrays,
            /// even if they are empty.
            /// </summary>
            public JobReport(int jobReportID)
            {
                // The fetch sits outside the try block, so any exception it raises goes straight
                // to the caller before any parsing starts.
                string JSON = getJobReportAnswers(jobReportID);

                try
                {
                    JObject JObj = JObject.Parse(JSON);

                    // Every header field is read from the "JobReport" object at the top of the
                    // response, through the shared getJSONObject* helpers.
                    id = getJSONObjectInt(JObj, "JobReport", "id");
                    external_ref = getJSONObjectString(JObj, "JobReport", "external_ref");
                    job_id = getJSONObjectInt(JObj, "JobReport", "job_id");
                    job_schedule_id = getJSONObjectInt(JObj, "JobReport", "job_schedule_id");
                    client_id = getJSONObjectInt(JObj, "JobReport", "client_id");
                    personnel_id = getJSONObjectInt(JObj, "JobReport", "personnel_id");
                    status = getJSONObjectInt(JObj, "JobReport", "status");
                    job_progress = getJSONObjectString(JObj, "JobReport", "job_progress");
                    job_completed = getJSONObjectInt(JObj, "JobReport", "job_completed");
                    name = getJSONObjectString(JObj, "JobReport", "name");
                    email_status = getJSONObjectInt(JObj, "JobReport", "email_status");
                    email_status_updated = getJSONObjectDateTime(JObj, "JobReport", "email_status_updated");
                    pdf_report_status = getJSONObjectInt(JObj, "JobReport", "pdf_report_status");
                    pdf_report_updated = getJSONObjectDateTime(JObj, "JobReport", "pdf_report_updated");
                    status = getJSONObjectInt(JObj, "JobReport", "status");
                    created = getJSONObjectDateTime(JObj, "JobReport", "created");

                    // The three collections are created before any section is read, so a report
                    // whose "Answers" is absent or not an object still exposes an empty, non-null
                    // jobReportItems list.
                    this.jobReportItems = new List<JobReportItem>();
                    this.jobReportEquipments = new List<JobReportEquipment>();
                    this.additionalForms = new List<FormBuilder>();
                    // Each property of the "Answers" object is one job item. The property key
                    // becomes the item name, and the value holds that item's "forms" and
                    // "questions".
                    if (JObj["Answers"] is JObject)
                    {
                        JObject JAnswerItems = (JObject)JObj["Answers"];
                        foreach (KeyValuePair<String, JToken> pair in JAnswerItems) //iterate over the job items
                        {
                            String questionItemName = pair.Key;
                            JToken jtQuestion = pair.Value;

                            // One JobReportItem is built per property, in the order the properties
                            // appear, and it is appended to jobReportItems only after all of its
                            // questions are processed.
                            JobReportItem newItem = new JobReportItem();
                            newItem.name = questionItemName;

                            //Add job item FormBuilder information
                            JObject JSON2 = JObject.Parse(jtQuestion.ToString());
                            // "forms" is optional: a FormBuilder is attached only when the
                            // property exists, otherwise formbuilder stays null.
                            JObject JobItem_Forms = (JObject)JSON2["forms"];
                            if (JobItem_Forms != null)
                                newItem.formbuilder = new FormBuilder(JobItem_Forms);


                            //Add question, answer, and answer type for each job item
                            JObject JobItem_Questions = (JObject)JSON2["questions"];
                            // "questions" is enumerated with no null check, so every item is
                            // expected to carry it. Each property value becomes exactly one
                            // Answer, in property order, whatever its type.
                            foreach (KeyValuePair<String, JToken> pair2 in JobItem_Questions)
                            {
                                String questionAnswerName = pair2.Key;
                                JToken jtquestionAnswer = pair2.Value;

                                JObject JQuestionAnswer = JObject.Parse(jtquestionAnswer.ToString());
                                // The Answer is added before any work code or part handling, so it
                                // stays in answerList even if the work code conversion below
                                // fails.
                                Answer newAnswer = new Answer(JQuestionAnswer);
                                newItem.answerList.Add(newAnswer);

                                //Add Works to workcodeLIst
                                if (newAnswer.type == "system-task" && newAnswer.question == "Work Code")
                                {
                                    // A work code answer is a pipe-separated string with at least
                                    // five fields: field 1 is the quantity, field 3 the workbook
                                    // code id and field 4 the work location id. For example,
                                    // "a|2.5|b|17|4" gives quantity 2.5, code id 17 and location
                                    // 4. Shorter strings add no work code value.
                                    String[] taskPara = newAnswer.answer.Split(new char[] { '|' });
                                    if (taskPara.Length > 4)
                                    {
                                        // Any conversion error here, including one from
                                        // copiedFrom, discards only this WorkbookCodeValue. The
                                        // Answer already stored and the remaining questions are
                                        // unaffected.
                                        try
                                        {
                                            WorkbookCodeValue wbcv = new WorkbookCodeValue();

                                            wbcv.workbook_code_id = Convert.ToInt32(taskPara[3]);
                                            wbcv.worklocation_id = Convert.ToInt32(taskPara[4]);
                                            wbcv.quantity = Convert.ToDecimal(taskPara[1]);

                                            // copiedFrom is also pipe-separated, and its second
                                            // field is the job task id. For example, "x|42" sets
                                            // job_task_id to 42. With a single field, job_task_id
                                            // keeps its default.
                                            taskPara = newAnswer.copiedFrom.Split(new char[] { '|' });
                                            if (taskPara.Length > 1)
                                            {
                                                wbcv.job_task_id = Convert.ToInt32(taskPara[1]);
                                            }

                                            // The value is added only after every conversion above
                                            // has succeeded, so a partly filled work code never
                                            // reaches workcodeList.
                                            newItem.workcodeList.Add(wbcv);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                }
                                // The three part answer types share one path. For these types,
                                // "formatted_answer" is expected to be an array of part objects.
                                if ((string)JQuestionAnswer["type"] == "job-parts-used" || (string)JQuestionAnswer["type"] == "job-parts-required" || (string)JQuestionAnswer["type"] == "job-parts-to-fit")
                                {
                                    JArray partitems = (JArray)JQuestionAnswer["formatted_answer"];
                                    //create jobPartList
                                    int length = partitems.Count;

                                    // The empty list is only a placeholder, because each switch
                                    // case replaces it. An existing list with the same question
                                    // text is reused. Otherwise a new list named after the
                                    // question is created and registered in the matching
                                    // collection, so two questions with identical text on one item
                                    // pool their parts. The cases match exactly the three types
                                    // allowed by the condition above.
                                    JobReportPartList jprlist = new JobReportPartList();
                                    switch (JQuestionAnswer["type"].ToString())
                                    {
                                        case "job-parts-used":
                                            jprlist = newItem.getUsedPartList((string)JQuestionAnswer["question"]);
                                            if (jprlist == null)
                                            {
                                                jprlist = new JobReportPartList();
                                                jprlist.name = (string)JQuestionAnswer["question"];
                                                newItem.parts_used.Add(jprlist);
                                            }
                                            break;
                                        case "job-parts-required":
                                            jprlist = newItem.getRequiredPartList((string)JQuestionAnswer["question"]);
                                            if (jprlist == null)
                                            {
                                                jprlist = new JobReportPartList();
                                                jprlist.name = (string)JQuestionAnswer["question"];
                                                newItem.parts_required.Add(jprlist);
                                            }
                                            break;
                                        case "job-parts-to-fit":
                                            jprlist = newItem.getToFitPartList((string)JQuestionAnswer["question"]);
                                            if (jprlist == null)
                                            {
                                                jprlist = new JobReportPartList();
                                                jprlist.name = (string)JQuestionAnswer["question"];
                                                newItem.parts_to_fit.Add(jprlist);
                                            }
                                            break;
                                    }


                                    // Each array element becomes a JobReportPart appended to the
                                    // chosen list. That list is already held by the item, so
                                    // nothing else needs to be stored.
                                    for (int j = 0; j < length; ++j)
                                    {
                                        JobReportPart jpr = new JobReportPart((JObject)partitems[j]);
                                        jprlist.parts.Add(jpr);
                                    }
                                }

                            }
                            this.jobReportItems.Add(newItem);
                        }
                    }

                    // Each equipment entry is an object with an "id" and two arrays,
                    // "EquipmentJobQuestionAnswer" and "EquipmentJobTaskAnswer", neither of which
                    // is null-checked.
                    JArray equipmentArr = (JArray)JObj["Equipment"];

                    int len1 = equipmentArr.Count;
                    for (int i = 0; i < len1; ++i)
                    {
                        JObject JequipmentItem = (JObject)equipmentArr[i];

                        JobReportEquipment newEquipmentItem = new JobReportEquipment();
                        // Only equipment_id is set from the entry; the other JobReportEquipment
                        // properties keep their defaults in this constructor.
                        newEquipmentItem.equipment_id = Convert.ToInt32(JequipmentItem["id"]);

                        JArray answerTArr = (JArray)JequipmentItem["EquipmentJobQuestionAnswer"];
                        int length = answerTArr.Count;
                        for (int n = 0; n < length; ++n)
                        {
                            JObject jobj1 = (JObject)answerTArr[n];

                            // The part grouping follows the same rule as for job items, but the
                            // lists are kept per equipment entry, so the same question text on two
                            // pieces of equipment gives two separate lists.
                            if ((string)jobj1["type"] == "job-parts-used" || (string)jobj1["type"] == "job-parts-required" || (string)jobj1["type"] == "job-parts-to-fit")
                            {
                                JArray partitems = (JArray)jobj1["formatted_answer"];
                                //create jobPartList
                                int length2 = partitems.Count;
                                JobReportPartList jprlist = new JobReportPartList();

                                switch (jobj1["type"].ToString())
                                {
                                    case "job-parts-used":
                                        jprlist = newEquipmentItem.getUsedPartList((string)jobj1["question"]);
                                        if (jprlist == null)
                                        {
                                            jprlist = new JobReportPartList();
                                            jprlist.name = (string)jobj1["question"];
                                            newEquipmentItem.parts_used.Add(jprlist);
                                        }
                                        break;
                                    case "job-parts-required":
                                        jprlist = newEquipmentItem.getRequiredPartList((string)jobj1["question"]);
                                        if (jprlist == null)
                                        {
                                            jprlist = new JobReportPartList();
                                            jprlist.name = (string)jobj1["question"];
                                            newEquipmentItem.parts_required.Add(jprlist);
                                        }
                                        break;
                                    case "job-parts-to-fit":
                                        jprlist = newEquipmentItem.getToFitPartList((string)jobj1["question"]);
                                        if (jprlist == null)
                                        {
                                            jprlist = new JobReportPartList();
                                            jprlist.name = (string)jobj1["question"];
                                            newEquipmentItem.parts_to_fit.Add(jprlist);
                                        }
                                        break;
                                }
                                for (int j = 0; j < length2; ++j)
                                {
                                    JobReportPart jpr = new JobReportPart((JObject)partitems[j]);
                                    jprlist.parts.Add(jpr);
                                }
                            }

                            // Every equipment question answer, including part answers, is also
                            // kept as a plain Answer. This lets the text lookups on
                            // JobReportEquipment find part questions too.
                            Answer a = new Answer(jobj1);

                            newEquipmentItem.answerList.Add(a);
                        }
                        // Task answers are wrapped one-to-one in EquipmentJobTaskAnswer objects,
                        // in array order.
                        JArray taskArr = (JArray)JequipmentItem["EquipmentJobTaskAnswer"];
                        int taskLen = taskArr.Count;
                        for (int t = 0; t < taskLen; ++t)
                        {
                            JObject jobj2 = (JObject)taskArr[t];

                            EquipmentJobTaskAnswer tA = new EquipmentJobTaskAnswer(jobj2);

                            newEquipmentItem.taskanswerList.Add(tA);
                        }
                        this.jobReportEquipments.Add(newEquipmentItem);
                    }

                    // "Forms" is an array of plain values holding form ids. Each value is
                    // converted to int and passed to the FormBuilder(int) constructor. For
                    // example, [12, "15"] yields FormBuilder(12) and FormBuilder(15), because
                    // Convert.ToInt32 accepts numeric strings.
                    JArray additionalFormArr = (JArray)JObj["Forms"];

                    int len2 = additionalFormArr.Count;
                    for (int i = 0; i < len2; ++i)
                    {
                        JValue jobj = (JValue)additionalFormArr[i];
                        int formId = Convert.ToInt32(jobj.Value);

                        FormBuilder f = new FormBuilder(formId);
                        additionalForms.Add(f);
                    }


                }
                catch (Exception ex)
                {
                    // Any parse, cast or lookup error ends the constructor with an exception, so
                    // the caller never gets a partly built JobReport.
                    throw ex;
                }
            }

            /// <summary>
            /// Returns the answer text for the first item with this name and, within it, the first
            /// answer whose questionText matches. Only that first item is searched, so a later item
            /// with the same name is never checked. Returns null when either the item or the answer
            /// is missing.
            /// </summary>
            public String getItemAnswer(String itemname, String questiontext)
            {
                String ANSWER = null;
                JobReportItem item = this.jobReportItems.Find(x => x.name == itemname);
                if(item != null)
                {
                    Answer ans = item.answerList.Find(x => x.questionText == questiontext);
                    if (ans != null)
                        ANSWER = ans.answer;
                }
                return ANSWER;
            }

            /// <summary>
            /// Mirror of getItemAnswer that takes the last item with the name and the last matching
            /// answer in it. For example, with two items both named "A" answering "x" with "1" and
            /// then "2", getItemAnswer returns "1" and this method returns "2".
            /// </summary>
            public String getItemLastAnswer(String itemname, String questiontext)
            {
                String ANSWER = null;
                JobReportItem item = this.jobReportItems.FindLast(x => x.name == itemname);
                if (item != null)
                {
                    Answer ans = item.answerList.FindLast(x => x.questionText == questiontext);
                    if (ans != null)
                        ANSWER = ans.answer;
                }
                return ANSWER;
            }


            /// <summary>
            /// Matches on the answer's external_ref instead of its question text and returns the
            /// whole Answer, so callers can read more than the answer text. Only the first item
            /// with the name is searched, and the result is null if there is no match.
            /// </summary>
            public Answer getAnswerUsingXref(String itemname, String external_ref)
            {
                JobReportItem item = this.jobReportItems.Find(x => x.name == itemname);
                if (item != null)
                {
                    Answer ans = item.answerList.Find(x => x.external_ref == external_ref);
                    if (ans != null)
                    {
                        return ans;
                    }
                        
                }
                return null;
            }

            /// <summary>
            /// Last-match counterpart of getAnswerUsingXref: it uses the last item with the name
            /// and the last answer carrying the reference.
            /// </summary>
            public Answer getLastAnswerUsingXref(String itemname, String external_ref)
            {
                JobReportItem item = this.jobReportItems.FindLast(x => x.name == itemname);
                if (item != null)
                {
                    Answer ans = item.answerList.FindLast(x => x.external_ref == external_ref);
                    if (ans != null)
                    {
                        return ans;
                    }

                }
                return null;
            }

            /// <summary>
            /// The only lookup that spans every item sharing the name. Matches are collected in
            /// item order, then answer order, and the method returns an empty list, never null,
            /// when nothing matches.
            /// </summary>
            public List<Answer> getAnswersUsingXref(String itemname, String external_ref)
            {
                List<Answer> returnList = new List<Answer>();

                List<JobReportItem> jobItemList = this.jobReportItems.FindAll(x => x.name == itemname);
                foreach (JobReportItem jri in jobItemList)
                {
                    List<Answer> ans = jri.answerList.FindAll(x => x.external_ref == external_ref);
                    returnList.AddRange(ans);
                }

                return returnList; 
            }

            /// <summary>
            /// Same first-item, first-answer search as getAnswerUsingXref, but it returns only the
            /// answer text, or null.
            /// </summary>
            public String getItemAnswerUsingXref(String itemname, String external_ref)
            {
                String ANSWER = null;
                JobReportItem item = this.jobReportItems.Find(x => x.name == itemname);
                if (item != null)
                {
                    Answer ans = item.answerList.Find(x => x.external_ref == external_ref);
                    if (ans != null)
                        ANSWER = ans.answer;
                }
                return ANSWER;
            }

            /// <summary>
            /// Returns the text of the last matching answer inside the last item with the name, or
            /// null when either is missing.
            /// </summary>
            public String getItemLastAnswerUsingXref(String itemname, String external_ref)
            {
                String ANSWER = null;
                JobReportItem item = this.jobReportItems.FindLast(x => x.name == itemname);
                if (item != null)
                {
                    Answer ans = item.answerList.FindLast(x => x.external_ref == external_ref);
                    if (ans != null)
                        ANSWER = ans.answer;
                }
                return ANSWER;
            }

            /// <summary>
            /// Runs the first-match answer text from getItemAnswer through removeEmoji, so it
            /// follows the same item and question matching rules.
            /// </summary>
            public String getItemAnswerNoEmoji(String itemname, String questiontext)
            {
                return removeEmoji(getItemAnswer(itemname, questiontext));
            }


            /// <summary>
            /// True as soon as one item with this name exists; the answers inside the item are not
            /// inspected.
            /// </summary>
            public bool getItemExists(String itemname)
            {
                bool exists = false;
                JobReportItem item = this.jobReportItems.Find(x => x.name == itemname);
                if (item != null)
                    exists = true;
                return exists;
            }

            /// <summary>
            /// Requests the PDF for this report's id together with the given additional form id. It
            /// returns the "PDF" property read from the top level of the response, hence the empty
            /// section name.
            /// </summary>
            public String getPDFasBase64(int additional_form_id)
            {
                String value = "";
                try
                {
                    string json = getJobReportPDF(this.id, additional_form_id);
                    JObject JObj = JObject.Parse(json);

                    value = getJSONObjectString(JObj, "", "PDF");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return value;
            }

            /// <summary>
            /// Variant that selects the extra PDF by its group's external reference. The response
            /// is handled the same way as in getPDFasBase64.
            /// </summary>
            public String getExtraPDFasBase64(string pdf_group_external_ref)
            {
                String value = "";
                try
                {
                    string json = getExtraJobReportPDF(this.id, pdf_group_external_ref);
                    JObject JObj = JObject.Parse(json);

                    value = getJSONObjectString(JObj, "", "PDF");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return value;
            }

            /// <summary>
            /// Overload that selects the extra PDF group by numeric id instead of by external
            /// reference. The response is handled the same way.
            /// </summary>
            public String getExtraPDFasBase64(int pdf_group_id)
            {
                String value = "";
                try
                {
                    string json = getExtraJobReportPDF(this.id, pdf_group_id);
                    JObject JObj = JObject.Parse(json);

                    value = getJSONObjectString(JObj, "", "PDF");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return value;
            }

        }

        /// <summary>
        /// Holds one named job item. Every list is initialised inline, so the JobReport constructor
        /// and other callers can add to them straight away.
        /// </summary>
        public class JobReportItem
        {
            public string name { get; set; }

            public FormBuilder formbuilder { get; set; }

            public List<WorkbookCodeValue> workcodeList = new List<WorkbookCodeValue>();

            public List<Answer> answerList = new List<Answer>();

            public List<JobReportPartList> parts_used = new List<JobReportPartList>();
            public List<JobReportPartList> parts_to_fit = new List<JobReportPartList>();
            public List<JobReportPartList> parts_required = new List<JobReportPartList>();

            public JobReportItem()
            {
            }
            /// <summary>
            /// Returns the parts_required list with this exact name, or null. The JobReport
            /// constructor relies on the null to decide when to create and register a new list.
            /// </summary>
            public JobReportPartList getRequiredPartList(string name)
            {
                JobReportPartList jrpl = this.parts_required.Find(x => x.name == name);
                if (jrpl != null)
                    return jrpl;
                else
                    return null;
            }
            /// <summary>
            /// Looks up parts_used by exact name and returns null when absent, which tells the
            /// caller to create the list.
            /// </summary>
            public JobReportPartList getUsedPartList(string name)
            {
                JobReportPartList jrpl = this.parts_used.Find(x => x.name == name);
                if (jrpl != null)
                    return jrpl;
                else
                    return null;
            }
            /// <summary>
            /// Looks up parts_to_fit by exact name and returns null when absent, which tells the
            /// caller to create the list.
            /// </summary>
            public JobReportPartList getToFitPartList(string name)
            {
                JobReportPartList jrpl = this.parts_to_fit.Find(x => x.name == name);
                if (jrpl != null)
                    return jrpl;
                else
                    return null;
            }

        }

        /// <summary>
        /// Per-equipment counterpart of JobReportItem. It has the same three part collections, adds
        /// task answers and has no work codes or form.
        /// </summary>
        public class JobReportEquipment
        {
            public int equipment_id { get; set; }
            public string external_ref { get; set; }

            public List<Answer> answerList = new List<Answer>();

            public List<EquipmentJobTaskAnswer> taskanswerList = new List<EquipmentJobTaskAnswer>();

            public List<JobReportPartList> parts_used = new List<JobReportPartList>();
            public List<JobReportPartList> parts_to_fit = new List<JobReportPartList>();
            public List<JobReportPartList> parts_required = new List<JobReportPartList>();

            public JobReportEquipment()
            {

            }

            /// <summary>
            /// Exact-name lookups into the three part collections. A null result tells the
            /// JobReport constructor to create the list.
            /// </summary>
            public JobReportPartList getRequiredPartList(string name)
            {
                JobReportPartList jrpl = this.parts_required.Find(x => x.name == name);
                if (jrpl != null)
                    return jrpl;
                else
                    return null;
            }
            public JobReportPartList getUsedPartList(string name)
            {
                JobReportPartList jrpl = this.parts_used.Find(x => x.name == name);
                if (jrpl != null)
                    return jrpl;
                else
                    return null;
            }
            public JobReportPartList getToFitPartList(string name)
            {
                JobReportPartList jrpl = this.parts_to_fit.Find(x => x.name == name);
                if (jrpl != null)
                    return jrpl;
                else
                    return null;
            }

            /// <summary>
            /// Text of the first answer whose questionText matches, or null. Because part answers
            /// are also stored as Answers, part questions can match here as well.
            /// </summary>
            public String getItemAnswer(string questiontext)
            {
                String ANSWER = null;
                Answer ans = this.answerList.Find(x => x.questionText == questiontext);
                if (ans != null)
                    ANSWER = ans.answer;
                
                return ANSWER;
            }

            /// <summary>
            /// Same first match as getItemAnswer, but it returns the Answer object itself.
            /// </summary>
            public Answer getAnswer(string questiontext)
            {
                Answer ans = this.answerList.Find(x => x.questionText == questiontext);
                if (ans != null)
                    return ans;
                else
                    return null;
            }

            /// <summary>
            /// First answer on this equipment with the given external_ref, returning its text or
            /// null.
            /// </summary>
            public String getItemAnswerUsingXref(string external_ref)
            {
                String ANSWER = null;
                Answer ans = this.answerList.Find(x => x.external_ref == external_ref);
                if (ans != null)
                    ANSWER = ans.answer;

                return ANSWER;
            }

            /// <summary>
            /// First answer on this equipment with the given external_ref, returning the object or
            /// null.
            /// </summary>
            public Answer getAnswerUsingXref(string external_ref)
            {
                Answer ans = this.answerList.Find(x => x.external_ref == external_ref);
                if (ans != null)
                    return ans;
                else
                    return null;
            }

        }


        /// <summary>
        /// Groups the parts recorded under one question. The name is the question text and is the
        /// key used to merge answers.
        /// </summary>
        public class JobReportPartList
        {
            public string name { get; set; }

            public List<JobReportPart> parts = new List<JobReportPart>();
            /// <summary>
            /// The name starts as an empty string rather than null, so exact-name lookups compare
            /// safely before the list is named.
            /// </summary>
            public JobReportPartList()
            {
                parts = new List<JobReportPart>();
                name = string.Empty;
            }
        }


        /// <summary>
        /// One part line. Product, category and store details all come from the same part JSON
        /// object.
        /// </summary>
        public class JobReportPart
        {
            public Product product { get; set; }
            public ProductCategory productcategory { get; set; }
            public Store store { get; set; }
            public decimal quantity { get; set; }
            public string serial_no { get; set; }
            public string reason_for_use { get; set; }

            /// <summary>
            /// Only product gets an instance here, while productcategory and store stay null,
            /// unlike in the JObject constructor.
            /// </summary>
            public JobReportPart()
            {
                product = new Product();
                quantity = 0.0M;
                serial_no = "";
                reason_for_use = "";
            }

            public JobReportPart(JObject equipmentPart)
            {
                // The same part object is passed to the Product, ProductCategory and Store
                // constructors, and each reads its own fields from it.
                product = new Product(equipmentPart);
                productcategory = new ProductCategory(equipmentPart);
                store = new Store(equipmentPart);
                // quantity, serial_no and reason_for_use are read from the top level of the part
                // object, so the section name is empty.
                quantity = getJSONObjectDec(equipmentPart, "", "qty");
                serial_no = getJSONObjectString(equipmentPart, "", "serial_no");
                reason_for_use = getJSONObjectString(equipmentPart, "", "reason_for_use");
            }

        }

        public partial class JobType
        {
            //Job Type - Job
            public int id { get; set; }
            public string name { get; set; }
            public string code { get; set; }
            public string bg_colour { get; set; }
            public string colour { get; set; }
            /// <summary>
            /// Has no access modifier, so it is private. It is set only by the constructors and
            /// assignJSON, and outside code cannot read it.
            /// </summary>
            int status { get; set; }
            public string external_ref { get; set; }
            public int disable_accept_option { get; set; }
            public int disable_reject_option { get; set; }
            public int equipment_mandatory { get; set; }
            public int hide_checked_equipment { get; set; }
            public int enable_parts_to_fit { get; set; }
            public int mobile_site_history_pdf { get; set; }
            public int auto_invoice { get; set; }
            public int min_photos { get; set; }
            public int can_create_on_mobile { get; set; }
            public int disable_notifications_on_mobile { get; set; }
            public int default_timesheet_rate_id { get; set; }
            public int default_travel_timesheet_rate_id { get; set; }

            /// <summary>
            /// Gives every string an empty value and every flag zero. id is not assigned, so it
            /// keeps the int default of 0.
            /// </summary>
            public JobType()
            {
                name = "";
                code = "";
                bg_colour = "";
                colour = "";
                status = 0;
                external_ref = "";
                disable_accept_option = 0;
                disable_reject_option = 0;
                equipment_mandatory = 0;
                hide_checked_equipment = 0;
                enable_parts_to_fit = 0;
                mobile_site_history_pdf = 0;
                auto_invoice = 0;
                min_photos = 0;
                can_create_on_mobile = 0;
                disable_notifications_on_mobile = 0;
                default_timesheet_rate_id = 0;
                default_travel_timesheet_rate_id = 0;
            }

            /// <summary>
            /// Looks up a job type by external reference. If RallatiaObjectNotFoundException is
            /// thrown, the object is returned anyway with external_ref "" and status 0. Its other
            /// strings stay null and its ints stay 0, because the parameterless constructor is not
            /// chained. Any other exception is rethrown.
            /// </summary>
            public JobType(string extref)
            {
                try
                {
                    String JSON = getJobType(extref);

                    assignJSON(JSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    external_ref = "";
                    status = 0;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Looks up a job type by ID. The fetch sits outside the try block, and there is no
            /// not-found handling, so an unknown ID throws to the caller instead of producing an
            /// empty object.
            /// </summary>
            public JobType(int jobTypeID)
            {
                String JSON = getJobType(jobTypeID);

                try
                {
                    assignJSON(JSON);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Builds a job type from an already parsed JObject without fetching anything. It still
            /// expects the fields under a "JobType" section.
            /// </summary>
            public JobType(Newtonsoft.Json.Linq.JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }

            /// <summary>
            /// Parses the string and hands it to the JObject overload, so both fetching
            /// constructors share one field mapping.
            /// </summary>
            private void assignJSON(String JSON)
            {
                JObject JObj = JObject.Parse(JSON);

                assignJSON(JObj);
            }
            /// <summary>
            /// Every field is read from the "JobType" section of the given object. A new field
            /// needs a line here and a default in the parameterless constructor.
            /// </summary>
            private void assignJSON(Newtonsoft.Json.Linq.JObject values)
            {
                this.id = getJSONObjectInt(values, "JobType", "id");
                this.external_ref = getJSONObjectString(values, "JobType", "external_ref");
                this.name = getJSONObjectString(values, "JobType", "name");
                this.code = getJSONObjectString(values, "JobType", "code");
                this.bg_colour = getJSONObjectString(values, "JobType", "bg_colour");
                this.colour = getJSONObjectString(values, "JobType", "colour");
                this.status = getJSONObjectInt(values, "JobType", "status");
                this.disable_accept_option = getJSONObjectInt(values, "JobType", "disable_accept_option");
                this.disable_reject_option = getJSONObjectInt(values, "JobType", "disable_reject_option");
                this.equipment_mandatory = getJSONObjectInt(values, "JobType", "equipment_mandatory");
                this.hide_checked_equipment = getJSONObjectInt(values, "JobType", "hide_checked_equipment");
                this.enable_parts_to_fit = getJSONObjectInt(values, "JobType", "enable_parts_to_fit");
                this.mobile_site_history_pdf = getJSONObjectInt(values, "JobType", "mobile_site_history_pdf");
                this.auto_invoice = getJSONObjectInt(values, "JobType", "auto_invoice");
                this.min_photos = getJSONObjectInt(values, "JobType", "min_photos");
                this.can_create_on_mobile = getJSONObjectInt(values, "JobType", "can_create_on_mobile");
                this.disable_notifications_on_mobile = getJSONObjectInt(values, "JobType", "disable_notifications_on_mobile");
                this.default_timesheet_rate_id = getJSONObjectInt(values, "JobType", "default_timesheet_rate_id");
                this.default_travel_timesheet_rate_id = getJSONObjectInt(values, "JobType", "default_travel_timesheet_rate_id");
            }

        }


        #endregion

    }
}
