// Stand-in for the Xero API SDK (see XeroSdk.csproj).
