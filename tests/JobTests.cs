/*
 * Covers jobs, their visits (job schedules), job types, app reports and the job change feed.
 * TypeWithQuestion builds a stored job type with one answerable question, and
 * ServiceFixture.SavedJob supplies a stored job. Setting a job's job_type_id fills its answer list
 * from that type's questions, and the answers can be set by reference before Save. Visit states
 * are moved by Send and Cancel on a visit, and by the job's outstanding-visit methods. A report
 * posted to the service as JSON is read back through the JobReport accessors. getJobChanges(since)
 * is used to see only the changes made after a captured id.
 */
using System;
using System.Linq;
using System.Text;
using MiroVio;
using Newtonsoft.Json.Linq;
using Xunit;

[Collection("service")]
public class JobTests
{
    readonly ServiceFixture fixture;

    public JobTests(ServiceFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>
    /// The type is saved before the question is added, so the returned type has an id and one text
    /// question whose external_ref is questionRef; the job test later answers that question by this
    /// reference.
    /// </summary>
    static CalneVik.JobType TypeWithQuestion(string code, string questionRef)
    {
        CalneVik.JobType type = new CalneVik.JobType { name = "Type " + code, code = code, external_ref = "JT-" + code };
        type.Save();
        type.AddJobTypeQuestion(new CalneVik.JobQuestion { field_name = "Gate code", field_type = "text", external_ref = questionRef });
        return type;
    }

    [Fact]
    public void JobIsSavedWithItsListsAnsweredLoadedAndItsStatusAndVisitsChanged()
    {
        CalneVik.JobType type = TypeWithQuestion("JB", "GATE");
        CalneVik.Job job = ServiceFixture.SavedJob("JOB-1");
        // A new job that copies the saved job's customer, site, type and its external_ref still
        // fails validation.
        Assert.Throws<CalneVik.ValidationFailureException>(() => new CalneVik.Job { external_ref = "JOB-1", customer_id = job.customer_id, customer_site_id = job.customer_site_id, job_type_id = job.job_type_id }.Validate());
        job.job_type_id = type.id;
        // Assigning job_type_id builds one answer per question of that type, identified by the
        // question's external_ref.
        Assert.Equal(new[] { "GATE" }, job.answer.Select(a => a.external_ref));
        // setAnswerUsingExtRef returns true because an answer with that reference exists on the
        // job.
        Assert.True(job.setAnswerUsingExtRef("GATE", "1234"));
        // The equipment, extra and parts lists are stored by the job's Save and each comes back as
        // a single entry; qty is kept as a string.
        job.equipment.Add(new CalneVik.JobEquipment { equipment_id = 9 });
        job.extra.Add(new CalneVik.JobExtra { type = "po", value = "PO-7" });
        job.partstofit.Add(new CalneVik.JobPartToFit { product_id = 3, qty = "2" });
        job.Save();

        CalneVik.Job loaded = new CalneVik.Job("JOB-1");
        Assert.Equal(job.id, loaded.id);
        Assert.Equal(job.id, CalneVik.getJobID("JOB-1"));
        CalneVik.JobAnswer answer = loaded.answer.Single();
        Assert.Equal("1234", answer.value);
        Assert.Equal(9, loaded.equipment.Single().equipment_id);
        Assert.Equal("PO-7", loaded.extra.Single().value);
        Assert.Equal("2", loaded.partstofit.Single().qty);
        // An answer can be loaded and saved on its own by id; the change shows up through
        // getAnswer on a freshly loaded job.
        CalneVik.JobAnswer byId = new CalneVik.JobAnswer(answer.id);
        Assert.Equal("GATE", byId.external_ref);
        byId.value = "4321";
        byId.Save();
        Assert.Equal("4321", new CalneVik.Job(job.id).getAnswer().Single().value);

        // setStatus stores the new status at once; no Save is needed for the reload to see it.
        Assert.True(loaded.setStatus(CalneVik.JobStatus.InProgress));
        Assert.Equal((int)CalneVik.JobStatus.InProgress, new CalneVik.Job(job.id).status_id);
        // Three visits in different states show which ones each outstanding-visit method touches.
        CalneVik.JobSchedule done = new CalneVik.JobSchedule { job_id = job.id, status_id = CalneVik.JobScheduleStatus.Completed };
        CalneVik.JobSchedule open = new CalneVik.JobSchedule { job_id = job.id, status_id = CalneVik.JobScheduleStatus.Scheduled };
        CalneVik.JobSchedule other = new CalneVik.JobSchedule { job_id = job.id, status_id = CalneVik.JobScheduleStatus.Accepted };
        done.Save(); open.Save(); other.Save();
        // redownloadOutstandingVisits moves the Scheduled visit to Sending.
        Assert.True(loaded.redownloadOutstandingVisits());
        Assert.Equal(CalneVik.JobScheduleStatus.Sending, new CalneVik.JobSchedule(open.id).status_id);
        // Cancelling outstanding visits leaves the Completed one alone and cancels the other two,
        // including the one just set to Sending. getJobSchedules returns them in the order they
        // were created.
        Assert.True(loaded.cancelOutstandingVisits());
        Assert.Equal(new[] { CalneVik.JobScheduleStatus.Completed, CalneVik.JobScheduleStatus.Cancelled, CalneVik.JobScheduleStatus.Cancelled }, loaded.getJobSchedules().Select(s => s.status_id));
        // The open visit is put back to Scheduled so the delete below has something to act on.
        // Afterwards only the Completed and Cancelled visits remain, so the Scheduled one was
        // removed.
        new CalneVik.JobSchedule(open.id) { status_id = CalneVik.JobScheduleStatus.Scheduled }.Save();
        Assert.True(loaded.deleteOutstandingVisits());
        Assert.Equal(new[] { done.id, other.id }, loaded.getJobSchedules().Select(s => s.id));
        // Cancel returns the job id and stores the Cancelled status.
        Assert.Equal(job.id, loaded.Cancel());
        Assert.Equal((int)CalneVik.JobStatus.Cancelled, new CalneVik.Job(job.id).status_id);

        int urgent = fixture.Service.Create("jobpriority", JObject.Parse("{\"JobPriority\":{\"description\":\"Urgent\"}}"));
        Assert.Equal(urgent, CalneVik.getJobPriorityID("Urgent"));
        Assert.Equal("Urgent", CalneVik.getJobPriorityDesc(urgent));
        // An unknown priority description gives 0 rather than throwing.
        Assert.Equal(0, CalneVik.getJobPriorityID("Whenever"));
    }

    [Fact]
    public void VisitIsValidatedSavedFoundByReferenceSentCancelledLoggedAndDeleted()
    {
        CalneVik.Job job = ServiceFixture.SavedJob("JOB-VISIT");
        // A visit with a reference and schedule_status but no job, person or start time fails; the
        // next three fields make it valid.
        CalneVik.JobSchedule visit = new CalneVik.JobSchedule { external_ref = "VISIT-1", schedule_status = 1 };
        Assert.Throws<CalneVik.ValidationFailureException>(() => visit.Validate());
        visit.job_id = job.id;
        visit.personnel_id = 4;
        visit.start_datetime = new DateTime(2026, 12, 1, 9, 0, 0);
        int id = visit.Save();
        Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0), new CalneVik.JobSchedule(id).start_datetime);
        Assert.Equal(id, new CalneVik.JobSchedule("VISIT-1").id);
        // Unlike the other record types, loading a visit by an unknown reference does not throw.
        // It gives an empty object with id 0 and an empty external_ref.
        Assert.Equal(0, new CalneVik.JobSchedule("NO-VISIT").id);
        Assert.Equal("", new CalneVik.JobSchedule("NO-VISIT").external_ref);

        // Send returns the visit id and moves the visit to Sending.
        Assert.Equal(id, visit.Send());
        Assert.Equal(CalneVik.JobScheduleStatus.Sending, new CalneVik.JobSchedule(id).status_id);
        // Cancel returns the visit id and stores the given reason text on the visit.
        Assert.Equal(id, visit.Cancel("customer away"));
        Assert.Equal("customer away", new CalneVik.JobSchedule(id).reason);
        // addLog stores a log entry for the visit; getLogs returns it with the same status and
        // reason.
        visit.addLog(new CalneVik.JobScheduleLog { status_id = CalneVik.JobScheduleStatus.Arrived, created = new DateTime(2026, 12, 1, 9, 5, 0), reason = "Gate locked" });
        CalneVik.JobScheduleLog log = visit.getLogs().Single();
        Assert.Equal(CalneVik.JobScheduleStatus.Arrived, log.status_id);
        Assert.Equal("Gate locked", log.reason);
        Assert.Equal(new[] { id }, job.getJobSchedules().Select(s => s.id));

        Assert.True(visit.Delete());
        Assert.False(visit.Delete());
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.JobSchedule(id));
    }

    /// <summary>
    /// Builds one parts-used entry in the shape the report carries: product, category and store
    /// objects, with qty as the string "2.5", which the reader turns into the decimal 2.5m.
    /// </summary>
    static JObject Part(string name)
    {
        return JObject.Parse("{\"Product\":{\"id\":1,\"product_name\":\"" + name + "\"},\"ProductCategory\":{\"id\":1},\"Store\":{\"id\":1},\"qty\":\"2.5\",\"serial_no\":\"S1\"}");
    }

    [Fact]
    public void ReportFromTheAppIsReadWithItsAnswersPartsEquipmentFormsAndPdfs()
    {
        CalneVik.Job job = ServiceFixture.SavedJob("JOB-REPORT");
        int formID = fixture.Service.Create("formbuilder", JObject.Parse("{\"FormBuilder\":{\"name\":\"Gas cert\",\"external_ref\":\"GAS\"}}"));
        // Takes the highest existing change id, or 0 when there are none, so the later change
        // checks only see changes made by this test.
        int lastChange = CalneVik.getJobChanges(0).Select(c => c.id).DefaultIfEmpty(0).Max();
        // Answers are keyed by item name, each with an id and numbered questions. Question text
        // may carry a "|" suffix, and "Pressure|bar" is still matched by "Pressure". Both items
        // use the reference "PRES". The system-task answer "x|3|x|11|12" with copiedFrom "x|21"
        // becomes one work code value: quantity 3, workbook code 11, work location 12 and task 21,
        // as checked below.
        JObject report = new JObject(
            new JProperty("JobReport", new JObject(new JProperty("job_id", job.id), new JProperty("name", "Visit report"), new JProperty("created", "2026-12-01 10:00:00"))),
            new JProperty("Answers", new JObject(
                new JProperty("Boiler", new JObject(new JProperty("id", 701), new JProperty("questions", new JObject(
                    new JProperty("1", new JObject(new JProperty("question", "Pressure|bar"), new JProperty("type", "textbox"), new JProperty("answer", "1.5"), new JProperty("external_ref", "PRES"))),
                    new JProperty("2", new JObject(new JProperty("question", "Work Code"), new JProperty("type", "system-task"), new JProperty("answer", "x|3|x|11|12"), new JProperty("copiedFrom", "x|21"))),
                    new JProperty("3", new JObject(new JProperty("question", "Parts"), new JProperty("type", "job-parts-used"), new JProperty("answer", ""), new JProperty("formatted_answer", new JArray(Part("Valve"))))))))),
                new JProperty("Flue", new JObject(new JProperty("id", 702), new JProperty("questions", new JObject(
                    new JProperty("1", new JObject(new JProperty("question", "Pressure|bar"), new JProperty("type", "textbox"), new JProperty("answer", "2.0"), new JProperty("external_ref", "PRES"))))))))),
            new JProperty("Equipment", new JArray(new JObject(new JProperty("id", 55),
                new JProperty("EquipmentJobQuestionAnswer", new JArray(JObject.Parse("{\"question\":\"Safe\",\"type\":\"textbox\",\"answer\":\"Yes\",\"external_ref\":\"SAFE\"}"))),
                new JProperty("EquipmentJobTaskAnswer", new JArray())))),
            new JProperty("Forms", new JArray(formID)));
        // The report is posted to the service as if it came from the app, then read back only
        // through the library.
        int reportID = fixture.Service.Create("jobreport", report);

        CalneVik.JobReport listed = job.getJobReports().Single();
        Assert.Equal("Visit report", listed.name);
        CalneVik.JobReport read = new CalneVik.JobReport(reportID);
        // getItemAnswer on Boiler gives its own 1.5, and getItemLastAnswer on Flue gives 2.0, so
        // the item name decides which answer is used.
        Assert.Equal("1.5", read.getItemAnswer("Boiler", "Pressure"));
        Assert.Equal("2.0", read.getItemLastAnswer("Flue", "Pressure"));
        Assert.Equal("1.5", read.getAnswerUsingXref("Boiler", "PRES").answer);
        // Although two items share the reference "PRES", the search is limited to the named item,
        // so Flue gives one match.
        Assert.Single(read.getAnswersUsingXref("Flue", "PRES"));
        Assert.True(read.getItemExists("Flue"));
        Assert.False(read.getItemExists("Roof"));
        // Items keep the order of the Answers object, so index 0 is Boiler.
        CalneVik.JobReportItem boiler = read.jobReportItems[0];
        Assert.Equal("Valve", boiler.getUsedPartList("Parts").parts.Single().product.product_name);
        // The "2.5" string qty from Part is read into a decimal quantity.
        Assert.Equal(2.5m, boiler.getUsedPartList("Parts").parts.Single().quantity);
        CalneVik.WorkbookCodeValue work = boiler.workcodeList.Single();
        Assert.Equal(new[] { 11, 12, 21 }, new[] { work.workbook_code_id, work.worklocation_id, work.job_task_id });
        Assert.Equal(3m, work.quantity);
        // Equipment answers are found by external_ref within that equipment entry.
        Assert.Equal("Yes", read.jobReportEquipments.Single().getItemAnswerUsingXref("SAFE"));
        // The Forms array holds form builder ids, which are loaded as FormBuilder objects.
        Assert.Equal("Gas cert", read.additionalForms.Single().name);
        // A report item id maps back to its report; an unknown item id gives -1, not 0.
        Assert.Equal(reportID, CalneVik.getJobReportIDusingReportItemID(702));
        Assert.Equal(-1, CalneVik.getJobReportIDusingReportItemID(799));

        // Each PDF getter returns base64 text; decoding it must give bytes that start with the PDF
        // header.
        foreach (string pdf in new[] { read.getPDFasBase64(0), read.getExtraPDFasBase64("GAS"), job.getPDFasBase64(formID), job.getExtraPDFasBase64(3) })
            Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(Convert.FromBase64String(pdf)));

        // Posting the report logged a JobReport change whose record_id is the report id.
        Assert.Contains(CalneVik.getJobChanges(lastChange), c => c.type == "JobReport" && c.record_id == reportID);
        job.setStatus(CalneVik.JobStatus.Completed);
        // setStatus logs a JobStatus change for the job, carrying the status number as the string
        // "4".
        CalneVik.JobChange change = CalneVik.getJobChanges(lastChange).Last();
        Assert.Equal(new object[] { "JobStatus", job.id, "4" }, new object[] { change.type, change.record_id, change.value });
        // getJobChanges returns only changes with ids above the one given, so asking from the last
        // id gives nothing.
        Assert.Empty(CalneVik.getJobChanges(change.id));
    }

    [Fact]
    public void JobTypeIsSavedWithQuestionsWorkflowsAndSecondaryTypes()
    {
        CalneVik.JobType type = new CalneVik.JobType { name = "Install", code = "INSTALL", external_ref = "JT-INSTALL" };
        // The only difference between the failing and the passing attempt is the shorter code, so
        // the code is what Validate rejects here.
        Assert.Throws<CalneVik.ValidationFailureException>(() => type.Validate());
        type.code = "INS";
        type.Save();
        Assert.Equal("Install", new CalneVik.JobType(type.id).name);
        Assert.Equal(type.id, new CalneVik.JobType("JT-INSTALL").id);
        Assert.Equal(type.id, CalneVik.getJobTypeID("JT-INSTALL"));
        Assert.Contains(CalneVik.getJobTypeList(), t => t.id == type.id && t.code == "INS");

        // Job questions and visit questions are kept in separate lists: renaming a visit question
        // leaves the job question list unchanged.
        CalneVik.JobQuestion question = new CalneVik.JobQuestion { field_name = "Meter", field_type = "text" };
        type.AddJobTypeQuestion(question);
        CalneVik.JobQuestion loadedQuestion = new CalneVik.JobQuestion(question.id) { field_name = "Meter reading" };
        loadedQuestion.Save();
        Assert.Equal(new[] { "Meter reading" }, type.getJobTypeQuestions().Select(q => q.field_name));
        CalneVik.JobScheduleQuestion visitQuestion = new CalneVik.JobScheduleQuestion { field_name = "Parking", field_type = "text" };
        type.AddJobTypeScheduleQuestion(visitQuestion);
        new CalneVik.JobScheduleQuestion(visitQuestion.id) { field_name = "Parking notes" }.Save();
        Assert.Equal(new[] { "Parking notes" }, type.getJobTypeScheduleQuestions().Select(q => q.field_name));
        Assert.Equal(new[] { "Meter reading" }, type.getJobTypeQuestions().Select(q => q.field_name));

        // CreateDefaultWorkflows gives this type exactly one workflow.
        Assert.True(type.CreateDefaultWorkflows());
        Assert.Single(type.getWorkflows());
        CalneVik.JobType copy = new CalneVik.JobType { name = "Install 2", code = "IN2" };
        // CopyWorkflows on an unsaved type throws a validation failure; after Save it copies the
        // source type's workflows, matched here by name.
        Assert.Throws<CalneVik.ValidationFailureException>(() => copy.CopyWorkflows(type.id));
        copy.Save();
        Assert.True(copy.CopyWorkflows(type.id));
        Assert.Equal(type.getWorkflows().Select(w => w.name), copy.getWorkflows().Select(w => w.name));

        // The secondary type shows up in GetSubJobTypes until RemoveSecondaryJobType takes it out.
        Assert.True(type.AddSecondaryJobType(copy));
        Assert.Equal(new[] { copy.id }, type.GetSubJobTypes().Select(t => t.id));
        Assert.True(type.RemoveSecondaryJobType(copy));
        Assert.Empty(type.GetSubJobTypes());
    }
}
