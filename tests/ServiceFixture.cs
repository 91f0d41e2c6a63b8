using System;
using MiroVio;
using ServiceStandIn;
using Xunit;

/// Starts the stand-in of the service in-process on a free port and points the library at it.
public class ServiceFixture : IDisposable
{
    public const int ClientID = 7;
    public const string Key = "test-key";
    public readonly StandIn Service = new StandIn(ClientID, Key);

    public ServiceFixture()
    {
        CalneVik.APIPath = Service.Start(0) + "/api";
        CalneVik.APIClientID = ClientID;
        CalneVik.APIKey = Key;
        CalneVik.APIRetries = 1;
    }

    /// A job of a new customer, site and job type, saved.
    public static CalneVik.Job SavedJob(string extref)
    {
        CalneVik.Customer customer = new CalneVik.Customer { name = "Customer of " + extref };
        CalneVik.Site site = new CalneVik.Site { name = "Site of " + extref };
        customer.Save();
        customer.addSite(site);
        CalneVik.JobType type = new CalneVik.JobType { name = "Service", code = "SRV" };
        type.Save();
        CalneVik.Job job = new CalneVik.Job { external_ref = extref, customer_id = customer.id, customer_site_id = site.id, job_type_id = type.id };
        job.Save();
        return job;
    }

    public void Dispose()
    {
        Service.Stop();
    }
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture>
{
}
