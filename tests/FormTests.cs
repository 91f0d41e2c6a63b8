/*
 * Checks the form-definition records end to end against the shared service fixture: workflows that
 * hold work sections, which in turn hold report questions, plus entity questions, workbooks with
 * their codes, and work locations. Each test follows the same cycle. Validate throws until the
 * required fields are set. Save returns an id. The record is then reloaded by numeric id and by
 * external_ref, edited through a separate instance, and deleted. A second Delete on an
 * already-removed record returns false. Form builders have no save path exercised here, so they
 * are created directly through fixture.Service.Create and only read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiroVio;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The "service" collection shares one ServiceFixture instance with the other test classes in that
/// collection, and xUnit does not run classes in the same collection in parallel.
/// </summary>
[Collection("service")]
public class FormTests
{
    /// <summary>
    /// Gives access to the service, so records can be created from raw JSON where the library only
    /// reads them.
    /// </summary>
    readonly ServiceFixture fixture;

    public FormTests(ServiceFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void WorkflowHoldsSectionsThatHoldReportQuestions()
    {
        CalneVik.Workflow workflow = new CalneVik.Workflow { external_ref = "WF-1" };
        // A workflow with only an external_ref is rejected; setting name on the next line is
        // enough for Save to succeed.
        Assert.Throws<CalneVik.ValidationFailureException>(() => workflow.Validate());
        workflow.name = "Completion";
        // Saving the same instance again after the rename returns the same id, so an object that
        // already holds an id is updated rather than inserted.
        int id = workflow.Save();
        workflow.name = "Job completion";
        Assert.Equal(id, workflow.Save());
        Assert.Equal("Job completion", new CalneVik.Workflow(id).name);
        // The string constructor looks the workflow up by external_ref rather than by name.
        Assert.Equal(id, new CalneVik.Workflow("WF-1").id);

        CalneVik.WorkSection section = new CalneVik.WorkSection { name = "Checks", type = CalneVik.WorkSection.Types.Questions, external_ref = "WS-1" };
        // AddWorkSection stores the section without a separate Save, which is why section.id can
        // be used two lines later.
        workflow.AddWorkSection(section);
        Assert.Equal(new[] { "Checks" }, workflow.GetSections().Select(s => s.name));
        Assert.Equal(section.id, new CalneVik.WorkSection("WS-1").id);
        // Renaming through a second instance loaded by id and saving it shows the change in the
        // workflow's own list, so GetSections reads stored data rather than a cached copy.
        CalneVik.WorkSection loadedSection = new CalneVik.WorkSection(section.id) { name = "Safety checks" };
        loadedSection.Save();
        Assert.Equal(new[] { "Safety checks" }, workflow.GetSections().Select(s => s.name));

        CalneVik.ReportQuestion question = new CalneVik.ReportQuestion { field_name = "Flue ok?", external_ref = "RQ-1" };
        // A report question with only a name and reference fails; the passfail field_type set next
        // is what lets it be stored.
        Assert.Throws<CalneVik.ValidationFailureException>(() => question.Validate());
        question.field_type = "passfail";
        // Each list and the triggerRA dictionary are stored with the question; the load by "RQ-1"
        // below reads every one of them back.
        question.options.Add("Pass");
        question.longtexts.Add("Explain");
        question.codes.Add("F1");
        question.reasons.Add("Blocked");
        question.triggerRA.Add("F", "Fail needs action");
        // AddReportQuestion saves the question under the section, so the lookup by reference on
        // the next line finds it with no Save call.
        section.AddReportQuestion(question);
        CalneVik.ReportQuestion loaded = new CalneVik.ReportQuestion("RQ-1");
        Assert.Equal(new[] { "Pass", "Explain", "F1", "Blocked", "Fail needs action" },
            new[] { loaded.options.Single(), loaded.longtexts.Single(), loaded.codes.Single(), loaded.reasons.Single(), loaded.triggerRA["F"] });
        loaded.field_name = "Flue safe?";
        loaded.Save();
        Assert.Equal(new[] { "Flue safe?" }, section.GetReportQuestions().Select(q => q.field_name));
        // Deleting through a freshly loaded instance succeeds; the original instance then gets
        // false because its record is already gone.
        Assert.True(new CalneVik.ReportQuestion(question.id).Delete());
        Assert.False(question.Delete());
        Assert.Empty(section.GetReportQuestions());
        // Once the section's only question is deleted the section itself can be deleted, and the
        // workflow's list is then empty.
        Assert.True(section.Delete());
        Assert.False(section.Delete());
        Assert.Empty(workflow.GetSections());

        // The modified value is written in the space-separated date-time form the JSON readers
        // accept.
        int formID = fixture.Service.Create("formbuilder", JObject.Parse("{\"FormBuilder\":{\"name\":\"Risk form\",\"external_ref\":\"FB-1\",\"modified\":\"2026-12-02 11:30:00\"}}"));
        CalneVik.FormBuilder form = new CalneVik.FormBuilder(formID);
        Assert.Equal(formID, CalneVik.getFormBuilderID("FB-1"));
        Assert.Equal("Risk form", form.name);
        // asJSON writes the date with a "T" separator; the test swaps it back to a space so the
        // JObject constructor reads the same date-time that was stored.
        Assert.Equal(new DateTime(2026, 12, 2, 11, 30, 0), new CalneVik.FormBuilder(JObject.Parse(form.asJSON().Replace("T11:30:00", " 11:30:00"))).modified);
    }

    [Fact]
    public void EntityQuestionIsSavedWithOptionsListedByEntityTypeAndDeleted()
    {
        // entity_type scopes the question: the list call below returns it for "contact-test" and
        // nothing for "site-test".
        CalneVik.EntityQuestion question = new CalneVik.EntityQuestion { entity_type = "contact-test", field_name = "Role", external_ref = "EQ-ROLE" };
        Assert.Throws<CalneVik.ValidationFailureException>(() => question.Validate());
        // The dropdown field_type is what makes the question valid; the two options are read back
        // in the order they were added.
        question.field_type = "dropdown";
        question.options.Add("Owner");
        question.options.Add("Tenant");
        int id = question.Save();
        Assert.Equal(new[] { "Owner", "Tenant" }, new CalneVik.EntityQuestion(id).options);
        Assert.Equal(id, new CalneVik.EntityQuestion("EQ-ROLE").id);
        Assert.Equal(new[] { id }, CalneVik.getEntityQuestionList("contact-test").Select(q => q.id));
        Assert.Empty(CalneVik.getEntityQuestionList("site-test"));
        Assert.True(question.Delete());
        Assert.False(question.Delete());
        // After deletion, loading by id throws RallatiaObjectNotFoundException instead of
        // returning an empty object.
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.EntityQuestion(id));
    }

    [Fact]
    public void WorkbookHoldsCodesFoundByCodeAndReference()
    {
        CalneVik.Workbook workbook = new CalneVik.Workbook { code = "WB1", external_ref = "WB-1" };
        // A workbook with only a code and reference is rejected until it has a description.
        Assert.Throws<CalneVik.ValidationFailureException>(() => workbook.Validate());
        workbook.description = "Rates 2026";
        int id = workbook.Save();
        Assert.Equal("Rates 2026", new CalneVik.Workbook(id).description);
        Assert.Equal(id, new CalneVik.Workbook("WB-1").id);

        // AddWorkbookCode and AddWorkbookCodes both store the codes under this workbook;
        // GetWorkbookCodes returns them in insertion order, L1 then L2 then T1.
        workbook.AddWorkbookCode(new CalneVik.WorkbookCode { code = "L1", description = "Labour", external_ref = "WBC-L1" });
        workbook.AddWorkbookCodes(new List<CalneVik.WorkbookCode> { new CalneVik.WorkbookCode { code = "L2", description = "Overtime" }, new CalneVik.WorkbookCode { code = "T1", description = "Travel" } });
        Assert.Equal(new[] { "L1", "L2", "T1" }, workbook.GetWorkbookCodes().Select(c => c.code));
        // GetWorkbookCodeUsingCode finds a code within this workbook by its code text, and the
        // result carries the owning workbook_id.
        CalneVik.WorkbookCode overtime = workbook.GetWorkbookCodeUsingCode("L2");
        Assert.Equal("Overtime", overtime.description);
        Assert.Equal(id, overtime.workbook_id);

        CalneVik.WorkbookCode labour = new CalneVik.WorkbookCode("WBC-L1");
        labour.uom = "hour";
        labour.Save();
        Assert.Equal("hour", new CalneVik.WorkbookCode(labour.id).uom);
        // A code can also be stored on its own by setting workbook_id; it needs a description like
        // the others, and once saved it raises the workbook's count from 3 to 4.
        CalneVik.WorkbookCode loose = new CalneVik.WorkbookCode { workbook_id = id, code = "X1" };
        Assert.Throws<CalneVik.ValidationFailureException>(() => loose.Validate());
        loose.description = "Extra";
        loose.Save();
        Assert.Equal(4, workbook.GetWorkbookCodes().Count);
        Assert.True(loose.Delete());
        Assert.False(loose.Delete());
        // A lookup for a code that no longer exists throws rather than returning null.
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => workbook.GetWorkbookCodeUsingCode("X1"));

        Assert.True(workbook.Delete());
        Assert.False(workbook.Delete());
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.Workbook(id));
    }

    [Fact]
    public void WorklocationIsSavedListedAndDeleted()
    {
        // A work location is rejected without a description; it has no external_ref, so it is
        // found again only by id or through getWorklocationList.
        CalneVik.Worklocation location = new CalneVik.Worklocation { code = "BAY1" };
        Assert.Throws<CalneVik.ValidationFailureException>(() => location.Validate());
        location.description = "Bay one";
        int id = location.Save();
        // The second Save after the edit updates the same record, as the reload by id shows.
        location.description = "Loading bay one";
        location.Save();
        Assert.Equal("Loading bay one", new CalneVik.Worklocation(id).description);
        Assert.Contains(CalneVik.getWorklocationList(), l => l.id == id && l.code == "BAY1");
        Assert.True(location.Delete());
        Assert.False(location.Delete());
        // Once deleted, the location is no longer in the list.
        Assert.DoesNotContain(CalneVik.getWorklocationList(), l => l.id == id);
    }
}
