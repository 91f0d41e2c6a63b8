using System;
using System.Linq;
using MiroVio;
using Xunit;

[Collection("service")]
public class SiteTests
{
    readonly ServiceFixture fixture;

    public SiteTests(ServiceFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void SiteIsSavedFoundByReferenceAndAddressAndHoldsContactsCustomersAndEquipment()
    {
        CalneVik.Site site = new CalneVik.Site { name = "Works", external_ref = "SITE-1", address_1 = "1 Mill Lane", address_2 = "", city = "Leeds", county = "Yorks", postcode = "LS11AA" };
        int id = site.Save();
        Assert.Equal(id, new CalneVik.Site(id).id);
        Assert.Equal("Works", new CalneVik.Site("SITE-1").name);
        Assert.Equal(id, CalneVik.getSiteID("SITE-1"));
        Assert.Equal(id, new CalneVik.Site("1 Mill Lane", "", "Leeds", "Yorks", "LS11AA").id);
        Assert.Equal(id, CalneVik.getSiteIDUsingAddress("1 Mill Lane", "", "Leeds", "Yorks", "LS11AA"));
        Assert.Contains("Mill Lane", CalneVik.getSiteUsingAddress("1 Mill Lane", "", "Leeds", "Yorks", "LS11AA"));
        // Only the first address line differs from the saved site, and that is enough for the
        // address lookup to throw not found.
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => CalneVik.getSiteUsingAddress("2 Mill Lane", "", "Leeds", "Yorks", "LS11AA"));
        Assert.Contains(CalneVik.getSiteList(), s => s.id == id);

        CalneVik.Contact contact = new CalneVik.Contact { first_name = "Ann", last_name = "Lee" };
        int contactID = site.addContact(contact);
        Assert.Equal(new[] { contactID }, site.getContacts().Select(c => c.id));
        Assert.Equal(id, new CalneVik.Contact(contactID).site_id);

        CalneVik.Customer customer = new CalneVik.Customer { name = "Owner" };
        customer.Save();
        customer.addSite(site);
        Assert.Equal(new[] { customer.id }, site.getCustomers().Select(c => c.id));
        Assert.Equal(customer.id, CalneVik.getSiteCustomerID(id));

        int equipmentID = site.addEquipment(new CalneVik.Equipment { title = "Boiler" });
        Assert.Equal(new[] { equipmentID }, site.getEquipments().Select(e => e.id));
        Assert.Equal("Boiler", site.getEquipments()[0].title);

        CalneVik.EntityQuestion question = new CalneVik.EntityQuestion { field_name = "Access", field_type = "text" };
        question.Save();
        Assert.True(site.updateExtraAnswerContact(question.id, "Key safe"));
        Assert.Equal("Key safe", (string)fixture.Service.Get("site", id)["EntityAnswer"][question.id.ToString()]);

        Assert.True(site.Delete());
        // A second Delete of the same site returns false instead of throwing.
        Assert.False(site.Delete());
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.Site(id));
        // After deletion, looking up by id throws, while looking up by reference returns -1.
        Assert.Equal(-1, CalneVik.getSiteID("SITE-1"));
    }
}
