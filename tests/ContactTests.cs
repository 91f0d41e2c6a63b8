/*
 * Checks a contact's whole lifecycle against the shared service: it is refused without a site,
 * then saved, edited, found by id, by external reference and in the list, and deleted.
 */
using System;
using MiroVio;
using Xunit;

[Collection("service")]
public class ContactTests
{
    public ContactTests(ServiceFixture fixture)
    {
    }

    [Fact]
    public void ContactIsValidatedSavedLoadedListedAndDeleted()
    {
        CalneVik.Contact contact = new CalneVik.Contact { first_name = "Bo", last_name = "Ray", external_ref = "CON-1" };
        // No site_id is set yet, so the save is refused and the id stays 0.
        Assert.Throws<CalneVik.ValidationFailureException>(() => contact.Save());
        Assert.Equal(0, contact.id);

        CalneVik.Site site = new CalneVik.Site { name = "Office" };
        contact.site_id = site.Save();
        int id = contact.Save();
        contact.email = "bo@example.org";
        contact.Save();
        Assert.Equal("bo@example.org", new CalneVik.Contact(id).email);
        Assert.Equal(id, new CalneVik.Contact("CON-1").id);
        Assert.Equal(id, CalneVik.getContactID("CON-1"));
        Assert.Contains(CalneVik.getContactList(), c => c.id == id && c.last_name == "Ray");

        Assert.True(contact.Delete());
        // A second delete returns false instead of throwing.
        Assert.False(contact.Delete());
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.Contact(id));
    }
}
