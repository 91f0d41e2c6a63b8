/*
 * Drives customer records through the shared service fixture: save and update, lookups by id and
 * external reference, site links, extra answers, refused saves and deletion. The fixture's raw
 * service is used to read an answer back. Two tests change process-wide state, the static API key
 * and the TZ variable, and restore it in finally blocks.
 */
using System;
using System.Linq;
using MiroVio;
using Xunit;

[Collection("service")]
public class CustomerTests
{
    readonly ServiceFixture fixture;

    public CustomerTests(ServiceFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void CustomerIsSavedLoadedListedGivenSitesAndDeleted()
    {
        CalneVik.Customer customer = new CalneVik.Customer { name = "Acme", external_ref = "CUST-1" };
        int id = customer.Save();
        Assert.True(id > 0);
        customer.notes = "updated";
        // Saving a record that already has an id updates it and returns the same id.
        Assert.Equal(id, customer.Save());
        Assert.Equal("updated", new CalneVik.Customer(id).notes);
        Assert.Equal(id, new CalneVik.Customer("CUST-1").id);
        Assert.Equal(id, CalneVik.getCustomerID("CUST-1"));
        Assert.Contains(CalneVik.getCustomerList(), c => c.id == id && c.name == "Acme");
        Assert.Contains("Acme", CalneVik.getCustomers());

        CalneVik.Site site = new CalneVik.Site { name = "Depot" };
        int siteID = customer.addSite(site);
        Assert.Equal(new[] { siteID }, customer.getSites().Select(s => s.id));
        customer.removeSite(site);
        Assert.Empty(customer.getSites());
        // removeSite only unlinks the site, which still loads by its id.
        Assert.Equal("Depot", new CalneVik.Site(siteID).name);

        CalneVik.EntityQuestion question = new CalneVik.EntityQuestion { field_name = "Sector", field_type = "text" };
        question.Save();
        Assert.True(customer.updateExtraAnswer(question.id, "Retail"));
        // Answers are read from the raw record's EntityAnswer object, keyed by the question id as
        // a string.
        Assert.Equal("Retail", (string)fixture.Service.Get("customer", id)["EntityAnswer"][question.id.ToString()]);

        Assert.True(customer.Delete());
        Assert.False(customer.Delete());
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.Customer(id));
        // Once the customer is deleted, answering for it is refused with a validation failure.
        Assert.Throws<CalneVik.ValidationFailureException>(() => customer.updateExtraAnswer(question.id, "x"));
    }

    [Fact]
    public void ARefusedSaveCarriesTheFieldMessage()
    {
        CalneVik.Customer customer = new CalneVik.Customer { name = "" };
        CalneVik.ValidationFailureException e = Assert.Throws<CalneVik.ValidationFailureException>(() => customer.Save());
        Assert.Contains("name", e.Message);
        Assert.Equal(0, customer.id);
    }

    [Fact]
    public void AWrongKeyIsRefused()
    {
        CalneVik.APIKey = "wrong";
        try
        {
            CalneVik.ValidationFailureException e = Assert.Throws<CalneVik.ValidationFailureException>(() => new CalneVik.Customer { name = "X" }.Save());
            Assert.Contains("Authentication", e.Message);
        }
        finally
        {
            // APIKey is static, so it must be put back, or every later test sharing the collection
            // would fail authentication.
            CalneVik.APIKey = ServiceFixture.Key;
        }
    }

    [Fact]
    public void TheAuthTimestampDoesNotDependOnTheHostsTimeZone()
    {
        // Singapore's offset was 7:30 on 1 January 1970 and is 8:00 now.
        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Singapore");
        // Clearing the cache makes TimeZoneInfo read the new TZ, and the save below must still
        // authenticate with Singapore as the local zone.
        TimeZoneInfo.ClearCachedData();
        try
        {
            Assert.True(new CalneVik.Customer { name = "Far away" }.Save() > 0);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void AMissingRecordThrowsByIdAndLeavesIdZeroByReference()
    {
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.Customer(99999));
        // An unknown reference does not throw: the object keeps id 0 and the ID lookup returns -1.
        Assert.Equal(0, new CalneVik.Customer("no-such-ref").id);
        Assert.Equal(-1, CalneVik.getCustomerID("no-such-ref"));
    }
}
