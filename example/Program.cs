// Saves a customer with a site and a contact through MiroVio, then reads them back.
// Usage: Example.exe SERVICE_URL CLIENT_ID KEY
using System;
using MiroVio;

public static class Program
{
    public static void Main(string[] args)
    {
        // The settings come from the three command-line arguments in the order the usage line
        // gives; a missing argument throws IndexOutOfRangeException, and a client id that is not a
        // number makes int.Parse throw FormatException.
        CalneVik.APIPath = args[0];
        CalneVik.APIClientID = int.Parse(args[1]);
        CalneVik.APIKey = args[2];
        CalneVik.APIRetries = 3;

        CalneVik.Customer customer = new CalneVik.Customer { name = "Acme Ltd", external_ref = "ACME" };
        customer.Save();
        CalneVik.Site site = new CalneVik.Site { name = "Acme Works", external_ref = "ACME-WORKS", postcode = "LS1 1AA" };
        customer.addSite(site);
        site.addContact(new CalneVik.Contact { first_name = "Ann", last_name = "Lee", email = "ann@example.org" });

        // The same customer is loaded twice, once by the id read back from the saved object and
        // once by the external_ref "ACME" given above, so both printed ids can be compared.
        CalneVik.Customer byId = new CalneVik.Customer(customer.id);
        CalneVik.Customer byRef = new CalneVik.Customer("ACME");
        Console.WriteLine("Customer " + byId.id + ": " + byId.name + " (by reference: " + byRef.id + ")");
        foreach (CalneVik.Site s in byId.getSites())
        {
            Console.WriteLine("  Site " + s.id + ": " + s.name + ", " + s.postcode);
            foreach (CalneVik.Contact c in s.getContacts())
                Console.WriteLine("    Contact " + c.id + ": " + c.first_name + " " + c.last_name + " <" + c.email + ">");
        }
        // No customer above was saved under this reference.
        Console.WriteLine("Unknown reference: " + CalneVik.getCustomerID("NO-SUCH-REF"));
    }
}
