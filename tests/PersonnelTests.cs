/*
 * Covers personnel with routes, location and lone-worker settings and their visits, along with
 * products, stores and stock levels, prompt types, timesheets and the connector version. Routes
 * are Prompt entries of a "personnel" prompt type, built by the Routes helper, which other tests
 * reuse. Some tests set properties on fixture.Service, such as the timesheet first day and the
 * connector target and zip, so that the library reads back known values. Timesheets and locations
 * are posted to the service as raw JSON and checked only through the library's readers.
 */
using System;
using System.Linq;
using System.Text;
using MiroVio;
using Newtonsoft.Json.Linq;
using Xunit;

[Collection("service")]
public class PersonnelTests
{
    readonly ServiceFixture fixture;

    public PersonnelTests(ServiceFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>
    /// The prompt type record is created through the service first so the PromptType constructor
    /// can load it. Each value becomes a prompt whose order is its index and whose external_ref is
    /// the value itself. The type is loaded again after Save so the returned prompts carry stored
    /// ids.
    /// </summary>
    CalneVik.PromptType Routes(string name, params string[] values)
    {
        fixture.Service.Create("prompttype", JObject.Parse("{\"PromptType\":{\"module\":\"personnel\",\"name\":\"" + name + "\",\"description\":\"Routes\"}}"));
        CalneVik.PromptType type = new CalneVik.PromptType("personnel", name);
        for (int i = 0; i < values.Length; i++)
            type.prompts.Add(new CalneVik.Prompt { value = values[i], order = i, external_ref = values[i] });
        type.Save();
        return new CalneVik.PromptType("personnel", name);
    }

    [Fact]
    public void PersonnelIsSavedWithRoutesAndTheirMobileSettingsAndVisitsChange()
    {
        CalneVik.PersonnelDetail person = new CalneVik.PersonnelDetail { first_name = "Sam", last_name = "Hale", external_ref = "PER-1" };
        // A person without an email is rejected.
        Assert.Throws<CalneVik.ValidationFailureException>(() => person.Validate());
        person.email = "sam@example.org";
        // SetLocator returns false before the person is saved; after Save the same call returns
        // true.
        Assert.False(person.SetLocator(true));
        person.routes.Add(Routes("route-a", "North").prompts[0]);
        int id = person.Save();
        CalneVik.PersonnelDetail loaded = new CalneVik.PersonnelDetail("PER-1");
        Assert.Equal(id, loaded.id);
        Assert.Equal(id, CalneVik.getPersonnelDetailID("PER-1"));
        // Route ids round-trip through Save. Clearing the list and calling SaveRoutes removes them
        // from storage without a full Save.
        Assert.Equal(person.routes.Select(r => r.id), loaded.routes.Select(r => r.id));
        loaded.routes.Clear();
        loaded.SaveRoutes();
        Assert.Empty(new CalneVik.PersonnelDetail(id).routes);

        Assert.True(loaded.SetLocator(true));
        Assert.True(loaded.PokeLocator());
        // The locator flag is stored as the text "yes".
        Assert.Equal("yes", (string)fixture.Service.Get("personneldetail", id)["PersonnelDetail"]["location_enabled"]);
        Assert.True(loaded.SetLoneworker(true));
        // The lone-worker state is reported as text: "enabled" after SetLoneworker, then
        // "temporarily disabled" after TempDisableLoneworker.
        Assert.Contains(CalneVik.getPersonnelLoneWorker(), w => w.personnel_id == id && w.lone_status == "enabled");
        Assert.True(loaded.ResetLoneworkerTimer());
        Assert.True(loaded.TempDisableLoneworker());
        Assert.Equal("temporarily disabled", CalneVik.getPersonnelLoneWorker().Single(w => w.personnel_id == id).lone_status);
        // ResetPassword writes the given text into the stored password field as-is.
        Assert.True(loaded.ResetPassword("s3cret"));
        Assert.Equal("s3cret", (string)fixture.Service.Get("personneldetail", id)["PersonnelDetail"]["password"]);
        Assert.True(loaded.ToggleMobileUser(true));
        // ToggleMobileUser(true) is stored as 1.
        Assert.Equal(1, new CalneVik.PersonnelDetail(id).mobile_user);

        // Latitude stays a string. gps_loc_enabled 1 becomes true, and the missing mock-location
        // flag reads as false.
        int locationID = fixture.Service.Create("personnellocation", JObject.Parse("{\"PersonnelLocation\":{\"personnel_detail_id\":" + id + ",\"latitude\":\"53.8\",\"longitude\":\"-1.5\",\"accuracy\":5,\"gps_loc_enabled\":1,\"timestamp\":\"2026-12-01 08:00:00\"}}"));
        CalneVik.PersonnelLocation location = CalneVik.getPersonnelLocations().Single(l => l.id == locationID);
        Assert.Equal(new object[] { id, "53.8", true, false }, new object[] { location.personnel_id, location.latitude, location.gps_loc_enabled, location.mock_loc_enabled });

        CalneVik.Job job = ServiceFixture.SavedJob("JOB-PERSON");
        // The two visits differ only in job_type_id, so the type-filtered cancel and delete below
        // can be told apart.
        CalneVik.JobSchedule first = new CalneVik.JobSchedule { job_id = job.id, job_type_id = job.job_type_id, personnel_id = id, schedule_status = 1, status_id = 1 };
        CalneVik.JobSchedule second = new CalneVik.JobSchedule { job_id = job.id, job_type_id = job.job_type_id + 1, personnel_id = id, schedule_status = 1, status_id = 1 };
        first.Save();
        second.Save();
        // getPersonnelJobStatus returns a JSON array string with one entry per visit of the
        // person.
        Assert.Equal(2, JArray.Parse(CalneVik.getPersonnelJobStatus()).Count(v => (int)v["personnel_detail_id"] == id));
        // Cancelling by type changes only the first visit, from status 1 to 10. The second visit
        // keeps status 1.
        Assert.True(loaded.CancelVisits(job.job_type_id));
        Assert.Equal(new[] { 10, 1 }, job.getJobSchedules().Select(v => v.status_id));
        // Deleting by the second type removes only the second visit.
        Assert.True(loaded.DeleteVisits(job.job_type_id + 1));
        Assert.Equal(new[] { first.id }, job.getJobSchedules().Select(v => v.id));
        // With no type given, CancelVisits acts on every visit of the person, so the re-opened
        // first visit goes to 10 again.
        new CalneVik.JobSchedule(first.id) { status_id = 1 }.Save();
        Assert.True(loaded.CancelVisits());
        Assert.Equal(10, new CalneVik.JobSchedule(first.id).status_id);
    }

    [Fact]
    public void RoutesListThePersonnelAndEquipmentOnThem()
    {
        CalneVik.PromptType routes = Routes("route-b", "East", "West");
        CalneVik.Prompt east = routes.prompts[0], west = routes.prompts[1];
        Assert.NotEqual(east.id, west.id);
        CalneVik.PersonnelDetail person = new CalneVik.PersonnelDetail { first_name = "Al", last_name = "Ng", email = "al@example.org" };
        person.routes.Add(east);
        person.Save();
        CalneVik.Site site = new CalneVik.Site { name = "Depot East" };
        site.Save();
        CalneVik.Equipment pump = new CalneVik.Equipment { title = "Pump", route_id = west.id };
        site.addEquipment(pump);

        Assert.Equal(new[] { person.id }, CalneVik.Route.personnel(east.id).Select(p => p.id));
        Assert.Empty(CalneVik.Route.personnel(west.id));
        Assert.Equal(new[] { pump.id }, CalneVik.Route.equipment(west.id).Select(e => e.id));
        Assert.Empty(CalneVik.Route.equipment(east.id));
    }

    [Fact]
    public void ProductIsSavedWithCodesAndFoundByReferenceAndCode()
    {
        // Loading a product by an unknown reference does not throw: it gives id 0 with the
        // reference already set, ready to fill in and save.
        CalneVik.Product product = new CalneVik.Product("PROD-1");
        Assert.Equal(0, product.id);
        Assert.Equal("PROD-1", product.external_ref);
        product.product_name = "Valve";
        product.product_code = "";
        // An empty product_code fails validation.
        Assert.Throws<CalneVik.ValidationFailureException>(() => product.Validate());
        product.product_code = "V-100";
        Assert.True(product.addCode("V-100-ALT"));
        // addCode returns false for a code the product already has.
        Assert.False(product.addCode("V-100-ALT"));
        int id = product.Save();

        CalneVik.Product loaded = new CalneVik.Product("PROD-1");
        Assert.Equal(id, loaded.id);
        // The main product_code is listed first, followed by the added alternate codes.
        Assert.Equal(new[] { "V-100", "V-100-ALT" }, loaded.codes.Select(c => c.product_code));
        Assert.Equal(id, CalneVik.getProductID("PROD-1"));
        // getProductCodeID resolves an alternate code to its product id, and gives -1 once that
        // code is removed and saved.
        Assert.Equal(id, CalneVik.getProductCodeID("V-100-ALT"));
        // removeCode refuses the main product code and returns false.
        Assert.False(loaded.removeCode("V-100"));
        Assert.True(loaded.removeCode("V-100-ALT"));
        // The removal reaches storage only through this Save.
        loaded.Save();
        Assert.Equal(new[] { "V-100" }, new CalneVik.Product(id).codes.Select(c => c.product_code));
        Assert.Equal(-1, CalneVik.getProductCodeID("V-100-ALT"));
    }

    [Fact]
    public void StoreKeepsProductLevelsFromItsStockMovements()
    {
        CalneVik.Store store = new CalneVik.Store("Van 1", "STORE-1");
        int id = store.Save();
        Assert.Equal(id, CalneVik.getStoreID("STORE-1"));
        Assert.Equal("Van 1", new CalneVik.Store(id).name);
        // Saving a second store with the same external_ref throws a validation failure.
        Assert.Throws<CalneVik.ValidationFailureException>(() => new CalneVik.Store("Van 2", "STORE-1").Save());

        // With no movements queued, saveStockMovements returns false.
        Assert.False(store.saveStockMovements());
        // Movements added to a store apply to that store even with 0 as the store argument. The
        // absolute 10 then relative -3 leave item 7 at 7. The standalone movement below names the
        // store id in its second argument, and item 8 starts from nothing, so +4 gives 4.
        store.addStockMovement(new CalneVik.StockMovement(0, 0, 0, 7, 10, CalneVik.StockMovement.MovementTypes.ABSOLUTE));
        store.addStockMovement(new CalneVik.StockMovement(0, 0, 0, 7, -3, CalneVik.StockMovement.MovementTypes.RELATIVE));
        Assert.True(store.saveStockMovements());
        Assert.True(new CalneVik.StockMovement(0, id, 0, 8, 4, CalneVik.StockMovement.MovementTypes.RELATIVE).Save());
        JToken levels = fixture.Service.Get("store", id)["Levels"];
        Assert.Equal(new[] { 7, 4 }, new[] { (int)levels["7"], (int)levels["8"] });
        // Saving stamps each queued movement's date_created with the current local time as a
        // parseable string.
        Assert.True(DateTime.Now - DateTime.Parse(store.StockMovements[0].date_created) < TimeSpan.FromHours(1));

        // After clearing, the store has no Levels entry at all rather than zero levels.
        Assert.True(store.clearAllStockMovements());
        Assert.Null(fixture.Service.Get("store", id)["Levels"]);
    }

    [Fact]
    public void PromptTypeIsSavedWithItsOptions()
    {
        CalneVik.PromptType type = Routes("colours", "Red", "Blue");
        Assert.Equal("Routes", type.description);
        Assert.Equal(new[] { "Red", "Blue" }, CalneVik.getPromptOptions("personnel", "colours").Select(p => p.value));
        // Removing a prompt from the list and saving deletes it from the stored type.
        type.prompts.RemoveAt(0);
        type.Save();
        Assert.Equal(new[] { "Blue" }, new CalneVik.PromptType("personnel", "colours").prompts.Select(p => p.external_ref));
    }

    [Fact]
    public void TimesheetsFromTheAppAreListedWithTheirActivitiesExpensesAndAnswers()
    {
        // Whatever the service reports as the first day is what getTimesheetFirstDay returns.
        fixture.Service.TimesheetFirstDay = 2;
        Assert.Equal(2, CalneVik.getTimesheetFirstDay());
        // Flags stored as 0 or 1 are read as bools, and the nested activity, expense and answer
        // ids are kept.
        int id = fixture.Service.Create("timesheet", JObject.Parse(@"{""Timesheet"":{""personnel_detail_id"":3,""date"":""2026-11-30"",""complete"":1,""approved"":1,""exported"":0},
            ""Activities"":[{""TimesheetActivity"":{""id"":7,""description"":""Travel"",""minutes_spent"":45,""start_datetime"":""2026-11-30 08:00:00""}}],
            ""Expenses"":[{""TimesheetExpense"":{""id"":8,""description"":""Parking"",""amount"":12.50}}],
            ""Answers"":[{""TimesheetAnswer"":{""value"":""ok""},""ObjectTypeQuestion"":{""field_name"":""Van checked""}}]}"));
        int exported = fixture.Service.Create("timesheet", JObject.Parse(@"{""Timesheet"":{""date"":""2026-12-01"",""exported"":1,""export_date"":""2026-12-01 10:00:00""},""Activities"":[],""Expenses"":[],""Answers"":[]}"));

        // getTimesheetList takes a date as yyyy-MM-dd text and returns only that day's timesheets.
        CalneVik.Timesheet timesheet = CalneVik.getTimesheetList("2026-11-30").Single();
        Assert.Equal(id, timesheet.id);
        Assert.Equal(new DateTime(2026, 11, 30), timesheet.date);
        Assert.True(timesheet.approved);
        Assert.False(timesheet.exported);
        Assert.Equal(45, timesheet.activities.Single().minutes_spent);
        Assert.Equal(7, timesheet.activities.Single().id);
        Assert.Equal(12.50, timesheet.expenses.Single().amount);
        Assert.Equal(8, timesheet.expenses.Single().id);
        Assert.Equal("Van checked", timesheet.answers.Single().field_name);
        Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(Convert.FromBase64String(timesheet.getPDFasBase64())));

        // Setting exported stores it at once: a fresh list read shows true with no Save call.
        timesheet.exported = true;
        Assert.True(CalneVik.getTimesheetList("2026-11-30").Single().exported);
        Assert.True(CalneVik.getTimesheetList("2026-12-01").Single().exported);
        // The export date of the already exported timesheet is kept in the same date-time text
        // form.
        Assert.Equal("2026-12-01 10:00:00", (string)fixture.Service.Get("timesheet", exported)["Timesheet"]["export_date"]);
    }

    [Fact]
    public void ConnectorVersionIsReportedAndTheTargetFetched()
    {
        // setConnectorVersion passes the version to the service. The target version and the zip
        // bytes come straight back from the fixture values, with the zip encoded as base64.
        fixture.Service.ConnectorTargetVersion = "2.1.0.4";
        fixture.Service.ConnectorZip = new byte[] { 80, 75, 5, 6 };
        Assert.True(CalneVik.setConnectorVersion("2.0.0.1"));
        Assert.Equal("2.0.0.1", fixture.Service.ConnectorVersion);
        Assert.Equal("2.1.0.4", CalneVik.getConnectorTargetVersion());
        Assert.Equal(new byte[] { 80, 75, 5, 6 }, Convert.FromBase64String(CalneVik.getConnectorZipAsBase64()));
    }
}
