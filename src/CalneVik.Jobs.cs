/*
 * Maps a job between Newtonsoft.Json objects and the web API, and carries out the job's remote
 * actions. assignJSON fills the job from a "Job" object and then calls the per-job list fetchers,
 * which query by the id it has just read. asJSON turns the same fields and lists back into the
 * body that Save posts. Save runs Validate before posting and takes a new id from the response;
 * the other actions post to paths built from getAPIPath() and id, then inspect the reply's Success
 * and Error keys. JobAnswer and JobQuestion fill themselves from a fetch by id, JobEquipment from
 * a JObject, and JobAnswer can also save itself.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroVio
{
  public partial class CalneVik
  {
    /// <summary>
    /// A visit that is imported from Workforce containing all the visit and job details
    /// </summary>
    public partial class Job
    {
      #region "Private Methods"

      /// <summary>
      /// Fills this job from a JSON string whose scalar fields sit under a "Job" key. The four
      /// child lists are not read from that string; each is fetched by a call that uses id, so the
      /// id assignment must stay ahead of those calls. A malformed string makes JObject.Parse throw
      /// before any field changes.
      /// </summary>
      private void assignJSON(String JSON)
      {

        JObject jo = JObject.Parse(JSON);
          // If a later fetch throws, the job is left with this empty equipment list rather than
          // its previous one; getJobEquipments replaces it further down.
          equipment = new List<JobEquipment>();
        id = getJSONObjectInt(jo, "Job", "id");
        external_ref = getJSONObjectString(jo, "Job", "external_ref");
        customer_id = getJSONObjectInt(jo, "Job", "customer_id");
        customer_site_id = getJSONObjectInt(jo, "Job", "customer_site_id");
        job_number = getJSONObjectString(jo, "Job", "job_number");
        contact_id = getJSONObjectInt(jo, "Job", "contact_id");
        customer_ref = getJSONObjectString(jo, "Job", "customer_ref");
        provisional_datetime = getJSONObjectDateTime(jo, "Job", "provisional_datetime");
        // When APIDisableJobTypeQuestions is set, no answers are fetched and answer stays empty,
        // so asJSON then leaves out the "Question" block entirely.
        if (APIDisableJobTypeQuestions)
        {
          answer = new List<JobAnswer>();
        }
        else
        {
          // getAnswer queries by id, so this relies on id having been read above.
          answer = getAnswer();
        }
        job_type_id = getJSONObjectInt(jo, "Job", "job_type_id");
        status_id = getJSONObjectInt(jo, "Job", "status_id");
        date_completed = getJSONObjectDateTime(jo, "Job", "date_completed");
        invoice_status_id = getJSONObjectInt(jo, "Job", "invoice_status_id");
        notes = getJSONObjectString(jo, "Job", "notes");
        status = getJSONObjectInt(jo, "Job", "status");
        modified = getJSONObjectDateTime(jo, "Job", "modified");
        attend_by_datetime = getJSONObjectDateTime(jo, "Job", "attend_by_datetime");
        complete_by_datetime = getJSONObjectDateTime(jo, "Job", "complete_by_datetime");
        raised_by_user_id = getJSONObjectInt(jo, "Job", "raised_by_user_id");
        raised_by_personnel_id = getJSONObjectInt(jo, "Job", "raised_by_personnel_id");
        parent_job_id = getJSONObjectInt(jo, "Job", "parent_job_id");
        // Equipment, extras and parts to fit are each a separate request keyed by this job's id. A
        // parts-to-fit not-found is absorbed into an empty list, but failures in the other fetches
        // propagate out of assignJSON.
        equipment = getJobEquipments();
        extra = getExtra();
        partstofit = getPartsToFit();
                permitted_workbook_ids = getJSONObjectString(jo, "Job", "permitted_workbook_ids");
            }

      /// <summary>
      /// Builds the body that Save posts: a "Job" object with the scalar fields, plus "Equipment"
      /// and "JobExtra" arrays. All four lists must be non-null, since foreach over a null list
      /// throws NullReferenceException.
      /// </summary>
      public string asJSON()
      {

        JArray equipmentJSON = new JArray();
        // Only equipment_id and value are sent; the checked flag and creator ids read by the
        // JobEquipment constructor are not included.
        foreach (JobEquipment e in equipment)
        {
          JObject joeq = new JObject(
            new JProperty("equipment_id", e.equipment_id),
            new JProperty("value", e.value)
            );
          equipmentJSON.Add(joeq);
        }


        JArray extraJSON = new JArray();
        // Extras go out as type/value pairs without their id.
        foreach (JobExtra ex in extra)
        {
          JObject jox = new JObject(
            new JProperty("type", ex.type),
            new JProperty("value", ex.value)
            );
          extraJSON.Add(jox);
        }

        JArray answerJSON = new JArray();
        foreach (JobAnswer ax in answer)
        {
          JObject jox = new JObject(
            new JProperty("job_id", ax.job_id),
            new JProperty("job_question_id", ax.job_question_id),
            new JProperty("value", ax.value)
            );
          answerJSON.Add(jox);
        }


        JArray partstofitJSON = new JArray();
        // job_id is taken from this job's id rather than from each part, so a job with id 0 sends
        // 0 here; qty goes out as the string read from the server.
        foreach (JobPartToFit p in partstofit)
        {
            JObject jox = new JObject(            
            new JProperty("job_id", id),
            new JProperty("product_id", p.product_id),
            new JProperty("qty", p.qty)
            );
          partstofitJSON.Add(jox);
        }

        JObject jo = new JObject();

        // A date equal to DateTime.MinValue is sent as JSON null. Any other date uses "yyyy-MM-dd
        // HH:mm:ss" with a 24-hour clock, so half past two in the afternoon becomes 14:30:00.
        jo = new JObject(
            new JProperty("Job", new JObject(
                  new JProperty("id", id),
                  new JProperty("external_ref", external_ref),
                  new JProperty("customer_id", customer_id),
                  new JProperty("customer_site_id", customer_site_id),
                  new JProperty("job_number", job_number),
                  new JProperty("contact_id", contact_id),
                  new JProperty("customer_ref", customer_ref),
                  new JProperty("provisional_datetime", (provisional_datetime.Equals(DateTime.MinValue) ? null : provisional_datetime.ToString("yyyy-MM-dd HH:mm:ss"))),
                  new JProperty("job_type_id", job_type_id),
                  new JProperty("status_id", status_id),
                  new JProperty("date_completed", (date_completed.Equals(DateTime.MinValue) ? null : date_completed.ToString("yyyy-MM-dd HH:mm:ss"))),
                  new JProperty("invoice_status_id", invoice_status_id),
                  new JProperty("notes", notes),
                  new JProperty("status", status),
                  new JProperty("modified", (modified.Equals(DateTime.MinValue) ? null : modified.ToString("yyyy-MM-dd HH:mm:ss"))),
                  new JProperty("attend_by_datetime", (attend_by_datetime.Equals(DateTime.MinValue) ? null : attend_by_datetime.ToString("yyyy-MM-dd HH:mm:ss"))),
                  new JProperty("complete_by_datetime", (complete_by_datetime.Equals(DateTime.MinValue) ? null : complete_by_datetime.ToString("yyyy-MM-dd HH:mm:ss"))),
                  new JProperty("raised_by_user_id", raised_by_user_id),
                  new JProperty("raised_by_personnel_id", raised_by_personnel_id),
                  new JProperty("parent_job_id", parent_job_id),
                  new JProperty("permitted_workbook_ids", permitted_workbook_ids)
            )),
            new JProperty("Equipment", equipmentJSON),
            new JProperty("JobExtra", extraJSON)
            );
        // Equipment and JobExtra are always present, even as empty arrays, but the Question and
        // PartsToFit keys appear only when their lists have items.
        if (answer.Count > 0)
        {
          jo.Add("Question", answerJSON);
        }
        if (partstofit.Count > 0)        {
          jo.Add("PartsToFit", partstofitJSON);
        }

        return jo.ToString();
      }

      #endregion

      #region "Public Methods"

      /// <summary>
      /// Validate a job to make sure it meets mandatory constraints on the server end
      /// </summary>
      /// <returns>Throws exception if not valid</returns>
      public bool Validate()
      {
        // Each failed rule appends a fragment of the form "field": [ "message" ], preceded by ", "
        // after the first one, and the whole is wrapped in braces before throwing. For example,
        // customer_id 0 and job_type_id 0 give one object with two entries. The method never
        // returns false: it either returns true or throws ValidationFailureException.
        string validationFailures = "";
        
        // Zero and negative ids both fail, so any value at or below zero counts as unset.
        if (customer_id <= 0)
          validationFailures += (validationFailures.Length > 0 ? ", " : "") + "\"customer_id\": [\r\n    \"Customer ID must be set\"\r\n  ]";

        if (customer_site_id <= 0)
          validationFailures += (validationFailures.Length > 0 ? ", " : "") + "\"customer_site_id\": [\r\n    \"Customer Site ID must be set\"\r\n  ]";

        if (job_type_id <= 0)
          validationFailures += (validationFailures.Length > 0 ? ", " : "") + "\"job_type_id\": [\r\n    \"Job Type ID must be set\"\r\n  ]";

        // The external-ref uniqueness check runs only for a job with id 0 and a non-empty ref.
        // getJobID returning a positive id means another job already holds that ref. Jobs with an
        // id are not checked.
        if (id == 0 && external_ref != "") //new
        {
          if (getJobID(external_ref) > 0)
          {
            validationFailures += (validationFailures.Length > 0 ? ", " : "") + "\"external_ref\": [\r\n    \"External Ref has been used on another job\"\r\n  ]";
          }
        }
        if (validationFailures != "")
          throw new ValidationFailureException("{\r\n" + validationFailures + "\r\n}");
        return true;
      }

      /// <summary>
      ///   Save a job
      /// </summary>
      /// <returns>ID of new job created/edited</returns>
      public int Save()
      {
        // Validation runs before any request, so an invalid job throws without contacting the
        // server.
        Validate();
        // id 0 creates through "/jobs"; any other id updates through "/job/{id}", so id 42 posts
        // to ".../job/42".
        string path = getAPIPath() + (id == 0 ? "/jobs" : "/job/" + id);

        string json = asJSON();
        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          // Success and Error are checked independently. A reply with neither key leaves id
          // unchanged, so a new job would return 0. The new id is taken only when this job had
          // none, so an update never changes id.
          if (results["Success"] != null)
          {
            if (id == 0)
              id = Convert.ToInt32((string)results["id"]);

          }
          // An "Error" key becomes a ValidationFailureException built by validationMessage, even
          // when "Success" was also present and id has already been set.
          if (results["Error"] != null)
          {
            throw new ValidationFailureException(validationMessage(results));
          }
        }
        catch (Exception e)
        {
          throw e;
        }
        return id;
      }

      /// <summary>
      ///   Cancel a job
      /// </summary>
      /// <returns>ID of new job created/edited</returns>
      public int Cancel()
      {
        // The body is a fixed placeholder string; the action is selected by the path.
        string path = getAPIPath() + "/job/" + id + "/Cancel";
        string json = "cancel";

        // PostRequest sits outside the try, so transport failures reach the caller as exceptions
        // rather than as -1.
        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          // A parsed reply without "Success" still returns the current id, so the return value
          // does not tell a refused cancel apart from an accepted one.
          if (results["Success"] != null)
          {
            if (id == 0)
              id = Convert.ToInt32((string)results["id"]);

          }
        }
        catch (Exception)
        {
          // A response that cannot be parsed returns -1 and leaves this job's id as it was.
          return -1;
        }
        return id;
      }

      /// <summary>
      ///   Set status on a job
      /// </summary>
      /// <param name="newStatus">JobStatus enumerated value</param>
      /// <returns>True if successful</returns>
      public bool setStatus(JobStatus newStatus)
      {
        // The JobStatus value is sent as its integer in the path; a member whose value is 3 posts
        // to ".../job/{id}/setstatus/3".
        string path = getAPIPath() + "/job/" + id + "/setstatus/" + (int)newStatus;
        string json = "status";

        // PostRequest failures propagate because the call is outside the try. A reply that cannot
        // be parsed, or that lacks "Success", yields false.
        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          if (results["Success"] != null)
          {
            return true;
          }
        }
        catch (Exception)
        {
          // pass through to return false
        }
        return false;
      }

      /// <summary>
      ///   Cancel any visits in the Unfixed Visits grid on this job
      /// </summary>
      /// <returns>True if successful</returns>
      public bool cancelOutstandingVisits()
      {
        // Posts a fixed body to the cancelvisits action; the result is handled exactly as in
        // setStatus.
        string path = getAPIPath() + "/job/" + id + "/cancelvisits";
        string json = "cancelvisits";

        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          if (results["Success"] != null)
          {
            return true;
          }
        }
        catch (Exception)
        {
          // pass through to return false
        }
        return false;
      }

      /// <summary>
      ///   Delete any visits in the Unfixed Visits grid on this job
      /// </summary>
      /// <returns>True if successful</returns>
      public bool deleteOutstandingVisits()
      {
        // Same pattern against the deletevisits action.
        string path = getAPIPath() + "/job/" + id + "/deletevisits";
        string json = "deletevisits";

        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          if (results["Success"] != null)
          {
            return true;
          }
        }
        catch (Exception)
        {
          // pass through to return false
        }
        return false;
      }


      /// <summary>
      /// Asks the server to re-download this job's outstanding visits. It returns true only when
      /// the reply parses and contains "Success", and false otherwise; PostRequest failures
      /// propagate.
      /// </summary>
      public bool redownloadOutstandingVisits()
      {
        string path = getAPIPath() + "/job/" + id + "/redownloadvisits";
        string json = "redownloadvisits";

        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          if (results["Success"] != null)
          {
            return true;
          }
        }
        catch (Exception)
        {
          // pass through to return false
        }
        return false;
      }

      /// <summary>
      /// Returns the Job Reports from the JobReport Web Service
      /// </summary>
      /// <returns>List of Job Reports</returns>
      public List<JobReport> getJobReports()
      {
        List<JobReport> jrl = new List<JobReport>();
        string res = CalneVik.getJobReports(id);
        JArray jra = JArray.Parse(res);
        int count = jra.Count;
        for (int i = 0; i < count; i++)
        {
          // Each element is cast to JObject, so a non-object element throws InvalidCastException;
          // an empty array gives an empty list.
          JObject jro = (JObject)jra[i];
          JobReport jr = new JobReport(jro);
          jrl.Add(jr);
        }
        return jrl;
      }

      /// <summary>
      /// Returns the Job Schedules from the JobSchedule Web Service
      /// </summary>
      /// <returns>List of Job Schedules</returns>
      public List<JobSchedule> getJobSchedules()
      {
        List<JobSchedule> jsl = new List<JobSchedule>();
        // Same parse-and-wrap loop as getJobReports, with each object handed to the JobSchedule
        // constructor.
        string res = CalneVik.getJobSchedules(id);
        JArray jsa = JArray.Parse(res);
        int count = jsa.Count;
        for (int i = 0; i < count; i++)
        {
          JObject jso = (JObject)jsa[i];
          JobSchedule js = new JobSchedule(jso);
          jsl.Add(js);
        }
        return jsl;
      }

      /// <summary>
      /// Returns the Job Equipment list from the JobEquipment Web Services
      /// </summary>
      /// <returns></returns>
      public List<JobEquipment> getJobEquipments()
      {
        List<JobEquipment> jel = new List<JobEquipment>();
        // Each element is read by the JobEquipment(JObject) constructor, which sets value to 1 for
        // every item.
        string res = CalneVik.getJobEquipments(id);
        JArray jea = JArray.Parse(res);
        int count = jea.Count;
        for (int i = 0; i < count; i++)
        {
          JObject jeo = (JObject)jea[i];
          JobEquipment je = new JobEquipment(jeo);
          jel.Add(je);
        }
        return jel;
      }

      /// <summary>
      /// Returns the Parts to Fit list from the PartsToFit Web Services
      /// </summary>
      /// <returns></returns>
      public List<JobPartToFit> getPartsToFit()
      {
        List<JobPartToFit> jel = new List<JobPartToFit>();
        // Only RallatiaObjectNotFoundException is absorbed; parse or cast failures still propagate
        // to the caller.
        try
        {
          string res = getJobPartsToFit(id);
          JArray jea = JArray.Parse(res);
          int count = jea.Count;
          for (int i = 0; i < count; i++)
          {
            JObject jeo = (JObject)jea[i];
            int ID = getJSONObjectInt(jeo, "", "id");
            int prod_id = getJSONObjectInt(jeo, "", "product_id");
            // qty is kept as a string and is sent back unchanged by asJSON.
            string qty = getJSONObjectString(jeo, "", "qty");

            JobPartToFit je = new JobPartToFit();
            je.id = ID;
            je.product_id = prod_id;
            je.qty = qty;
            jel.Add(je);
          }
        }
        catch (RallatiaObjectNotFoundException) {} //It's fine, not everything has Parts to Fit
        return jel;
      }

      /// <summary>
      /// Return the Job Extra values from the JobExtra Web Service
      /// </summary>
      /// <returns></returns>
      public List<JobExtra> getExtra()
      {
        List<JobExtra> jel = new List<JobExtra>();
        // Unlike getPartsToFit, nothing is caught here, so a failed extras fetch propagates into
        // assignJSON.
        string res = getJobExtra(id);
        JArray jea = JArray.Parse(res);
        int count = jea.Count;
        for (int i = 0; i < count; i++)
        {
          JObject jeo = (JObject)jea[i];
          int ID = getJSONObjectInt(jeo, "", "id");
          string type = getJSONObjectString(jeo, "", "type");
          string value = getJSONObjectString(jeo, "", "value");

          JobExtra je = new JobExtra();
          je.id = ID;
          je.value = value;
          je.type = type;
          jel.Add(je);
        }
        return jel;
      }

      /// <summary>
      /// Fetches this job's answers and reads each element's fields from a "JobAnswer" sub-object.
      /// external_ref is kept so that setAnswerUsingExtRef can find answers later.
      /// </summary>
      public List<JobAnswer> getAnswer()
      {
        List<JobAnswer> jax = new List<JobAnswer>();
        string res = getJobAnswer(id);
        JArray jax2 = JArray.Parse(res);
        int count = jax2.Count;

        for (int i = 0; i < count; i++)
        {
          JObject j_ans = (JObject)jax2[i];
          int ID = getJSONObjectInt(j_ans, "JobAnswer", "id");
          int JOB_ID = getJSONObjectInt(j_ans, "JobAnswer", "job_id");
          int JOB_Q_ID = getJSONObjectInt(j_ans, "JobAnswer", "job_question_id");
          string VAL = getJSONObjectString(j_ans, "JobAnswer", "value");
          string REF = getJSONObjectString(j_ans, "JobAnswer", "external_ref");
          JobAnswer jan = new JobAnswer();
          jan.id = ID;
          jan.job_id = JOB_ID;
          jan.job_question_id = JOB_Q_ID;
          jan.value = VAL;
          jan.external_ref = REF;
          jax.Add(jan);
        }
        return jax;
      }

      /// <summary>
      /// Updates the in-memory answer whose external_ref matches, taking the first if several share
      /// it; nothing is sent until Save posts the job. It returns true only when the value actually
      /// changes: with a stored "Yes", passing "Yes" returns false and "No" returns true. An
      /// unknown ref returns false, and a null stored value is always replaced.
      /// </summary>
      public bool setAnswerUsingExtRef(string ext_ref, string value)
      {
        var item = answer.Find(x => x.external_ref == ext_ref);
        if (item != null)
        {
          if (item.value == null || (!item.value.Equals(value)))
          {
            item.value = value;
            return true;
          }
        }
        return false;
      }

      /// <summary>
      /// Saves a Job Task
      /// </summary>
      /// <param name="newJobTask">Object containing the new Job Task values</param>
      /// <returns>ID of created Job Task if successful, otherwise -1</returns>
      
      public int AddJobTask(JobTask newJobTask)
      {
        // The task is attached to this job through its id in the path, and the body is the task's
        // own JSON.
        string path = getAPIPath() + "/job/" + id + "/tasks";
        string json = newJobTask.asJSON();
        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          if (results["Success"] != null)
          {
            // The new id is written back onto the passed JobTask, so the caller's object reflects
            // it. If neither key is present, the returned id is whatever the task already held.
            newJobTask.id = Convert.ToInt32((string)results["id"]);
          }
          if (results["Error"] != null)
          {
            throw new ValidationFailureException(validationMessage(results));
          }
        }
        catch (Exception e)
        {
          throw e;
        }
        return newJobTask.id;
      }

      /// <summary>
      /// Gets a list of Job Tasks for a Job
      /// </summary>
      /// <returns>List of Job Tasks</returns>
      public List<JobTask> getJobTasks()
      {
        List<JobTask> jtl = new List<JobTask>();
        string res = CalneVik.getJobTasks(id);
        // A null reply is treated as no tasks and gives an empty list rather than a parse error.
        if (res != null)
        {
          JArray jta = JArray.Parse(res);
          int count = jta.Count;
          for (int i = 0; i < count; i++)
          {
            JObject jto = (JObject)jta[i];
            JobTask jt = new JobTask(jto);
            jtl.Add(jt);
          }
        }
        return jtl;
      }

      /// <summary>
      /// Gets a list of Job Tasks for a Job
      /// </summary>
      /// <param name="extref">The external ref of the job type task</param>
      /// <returns>List of Job Tasks</returns>
      public List<JobTask> getJobTasksByExtRef(string extref)
      {
        List<JobTask> jtl = new List<JobTask>();
        // The server filters this job's tasks by the task's external ref; a null reply likewise
        // gives an empty list.
        string res = CalneVik.getJobTasksByExtRef(id, extref);
        if (res != null)
        {
          JArray jta = JArray.Parse(res);
          int count = jta.Count;
          for (int i = 0; i < count; i++)
          {
            JObject jto = (JObject)jta[i];
            JobTask jt = new JobTask(jto);
            jtl.Add(jt);
          }
        }
        return jtl;
      }

      /// <summary>
      /// Returns a base64 encoded string containing the PDF output of the additional form associated with the job
      /// </summary>
      /// <param name="additional_form_id">The ID of the AdditionalForm to output</param>
      /// <returns></returns>
      public string getPDFasBase64(int additional_form_id)
      {
        string sb64 = "";
        try
        {
          String res = getJobPDF(id, additional_form_id);
          JObject job = JObject.Parse(res);
          // The "PDF" string is returned as-is without decoding, so the caller receives the base64
          // text; any fetch or parse failure reaches the caller.
          sb64 = getJSONObjectString(job, "", "PDF");

        }
        catch (Exception ej)
        {
          throw ej;
        }
        return sb64;
      }
      /// <summary>
      /// Fetches a job's PDF Extra
      /// </summary>
      /// <param name="pdf_group_external_ref">the pdf group's external ref</param>
      /// <returns></returns>
      public string getExtraPDFasBase64(string pdf_group_external_ref)
      {
        string sb64 = "";
        try
        {
          // Selects the PDF group by its external ref, while the int overload below selects it by
          // id; both read the same "PDF" field.
          String res = getExtraJobPDF(id, pdf_group_external_ref);
          JObject job = JObject.Parse(res);
          sb64 = getJSONObjectString(job, "", "PDF");

        }
        catch (Exception ej)
        {
          throw ej;
        }
        return sb64;
      }
      /// <summary>
      /// Fetches a job's PDF Extra
      /// </summary>
      /// <param name="pdf_group_id">the pdf group id</param>
      /// <returns></returns>
      public string getExtraPDFasBase64(int pdf_group_id)
      {
        string sb64 = "";
        try
        {
          String res = getExtraJobPDF(id, pdf_group_id);
          JObject job = JObject.Parse(res);
          sb64 = getJSONObjectString(job, "", "PDF");

        }
        catch (Exception ej)
        {
          throw ej;
        }
        return sb64;
      }

      #endregion

    }

    /// <summary>
    /// A log item that records any changes made to a job
    /// </summary>
    public class JobChange
    {
      public int id { get; set; }
      public int user_id { get; set; }
      public int personnel_id { get; set; }
      public string type { get; set; }
      public int record_id { get; set; }
      public string value { get; set; }
      public string reasoncode { get; set; }
      public string reasontext { get; set; }

      public JobChange()
      {

      }
    }

    /// <summary>
    /// An equipment log item that records equipment being issued/returned from a visit
    /// </summary>
    public class JobEquipment
    {
      #region "Public Methods"

      public int equipment_id { get; set; }
      public int value { get; set; }
      public int equipment_checked { get; set; }
      public int created_by_personnel_detail_id { get; set; }
      public int created_by_user_id { get; set; }


      public JobEquipment(JObject values)
      {
        // Fields are read from an "EquipmentJob" sub-object.
        equipment_id = getJSONObjectInt(values, "EquipmentJob", "equipment_id");
        equipment_checked = getJSONObjectInt(values, "EquipmentJob", "equipment_checked");
        created_by_personnel_detail_id = getJSONObjectInt(values, "EquipmentJob", "created_by_personnel_detail_id");
        created_by_user_id = getJSONObjectInt(values, "EquipmentJob", "created_by_user_id");
        // value is not read from the JSON but fixed at 1, which is what asJSON sends for each
        // item.
        value = 1;
      }

      public JobEquipment()
      {
        equipment_id = 0;
        equipment_checked = 0;
        created_by_personnel_detail_id = 0;
        created_by_user_id = 0;
        // Uses the same value of 1 as the parsed form, so equipment added by hand also goes out
        // with value 1.
        value = 1;
      }

      #endregion
    }

    /// <summary>
    /// The job extra class and what is returned from the JobExtra WebServices
    /// </summary>
    public class JobExtra
    {
      #region "Public Methods"

      public int id { get; set; }
      public string type { get; set; }
      public string value { get; set; }

      #endregion
    }

    /// <summary>
    /// A single answer to a job question. It is loaded with its job or fetched by its own id, and
    /// is found by external_ref in setAnswerUsingExtRef.
    /// </summary>
    public class JobAnswer
    {
      #region "Public Methods"

      public int id { get; set; }
      public int job_id { get; set; }
      public int job_question_id { get; set; }
      public string value { get; set; }
      public string external_ref { get; set; }

      public JobAnswer()
      {

      }

      public JobAnswer(int JobAnswerID)
      {
        string res = GetRequest(getAPIPath() + "/jobanswer/" + JobAnswerID);
        // The raw reply is compared with errorRecordNotFound before parsing, so a missing record
        // raises RallatiaObjectNotFoundException instead of a parse error.
        if (res == errorRecordNotFound) throw new RallatiaObjectNotFoundException("JobAnswer ID:" + JobAnswerID + " Not Found");
        try
        {
          JObject jobAns = JObject.Parse(res);
          id = getJSONObjectInt(jobAns, "JobAnswer", "id");
          job_id = getJSONObjectInt(jobAns, "JobAnswer", "job_id");
          job_question_id = getJSONObjectInt(jobAns, "JobAnswer", "job_question_id");
          value = getJSONObjectString(jobAns, "JobAnswer", "value");
          external_ref = getJSONObjectString(jobAns, "JobAnswer", "external_ref");
        }
        catch (Exception ej)
        {
          throw ej;
        }
      }

      /// <summary>
      ///   Save a job answer
      /// </summary>
      /// <returns>ID of new answer created/edited</returns>
      public int Save()
      {
        // The path always carries id, so an answer with id 0 posts to ".../jobanswer/0". Unlike
        // Job.Save, no validation runs first.
        string path = getAPIPath() + "/jobanswer/" + id;

        string json = asJSON();
        string result = PostRequest(path, json);
        try
        {
          JObject results = JObject.Parse(result);
          // As in Job.Save, the id is taken from the reply only when it was 0, and an "Error" key
          // becomes a ValidationFailureException.
          if (results["Success"] != null)
          {
            if (id == 0)
              id = Convert.ToInt32((string)results["id"]);

          }
          if (results["Error"] != null)
          {
            throw new ValidationFailureException(validationMessage(results));
          }
        }
        catch (Exception e)
        {
          throw e;
        }
        return id;
      }

      public string asJSON()
      {

        // A null value is sent as an empty string, while a null external_ref is sent as JSON null.
        JObject jo = new JObject(
            new JProperty("JobAnswer", new JObject(
                  new JProperty("id", id),
                  new JProperty("job_id", job_id),
                  new JProperty("job_question_id", job_question_id),
                  new JProperty("value", (value != null ? value : "")),
                  new JProperty("external_ref", external_ref)
            ))
            );

        return jo.ToString();
      }

      #endregion
    }

    public partial class JobQuestion
    {
      #region "Public Methods"

      public int id { get; set; }
      /// <summary>
      /// job_type_id and status are private, so outside code cannot read or set them; only the
      /// fetching constructor fills them.
      /// </summary>
      private int job_type_id { get; set; }
      public string external_ref { get; set; }
      public string field_name { get; set; }
      public string field_type { get; set; }
      public string cake_params { get; set; }
      private int status { get; set; }
      public int order { get; set; }
      public DateTime created { get; set; }
      public DateTime modified { get; set; }
      public int display_schedule { get; set; }
      public int display_joblist { get; set; }
      public bool office_only { get; set; }

      public JobQuestion()
      {

      }

      public JobQuestion(int JobQuestionID)
      {
        // Unlike JobAnswer, the reply is not compared with errorRecordNotFound before parsing.
        string res = getJobQuestion(JobQuestionID);
        try
        {
          JObject jobQ = JObject.Parse(res);
          id = getJSONObjectInt(jobQ, "JobQuestion", "id");
          job_type_id = getJSONObjectInt(jobQ, "JobQuestion", "job_type_id");
          external_ref = getJSONObjectString(jobQ, "JobQuestion", "external_ref");
          field_name = getJSONObjectString(jobQ, "JobQuestion", "field_name");
          field_type = getJSONObjectString(jobQ, "JobQuestion", "field_type");
          cake_params = getJSONObjectString(jobQ, "JobQuestion", "cake_params");
          status = getJSONObjectInt(jobQ, "JobQuestion", "status");
          order = getJSONObjectInt(jobQ, "JobQuestion", "order");
          created = getJSONObjectDateTime(jobQ, "JobQuestion", "created");
          modified = getJSONObjectDateTime(jobQ, "JobQuestion", "modified");
          display_schedule = getJSONObjectInt(jobQ, "JobQuestion", "display_schedule");
          display_joblist = getJSONObjectInt(jobQ, "JobQuestion", "display_joblist");
          // office_only is true only when the stored integer is exactly 1; values such as 0 or 2
          // give false.
          office_only = getJSONObjectInt(jobQ, "JobQuestion", "office_only") == 1;
        }
        catch (Exception ej)
        {
          throw ej;
        }
      }

      #endregion
    }
  }
}
