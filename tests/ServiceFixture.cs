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

    public void Dispose()
    {
        Service.Stop();
    }
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture>
{
}
