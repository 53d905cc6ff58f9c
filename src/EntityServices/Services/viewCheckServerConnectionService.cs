using System;

namespace EntityServices.Services
{
    // Scope of a server connection check; the check itself runs on the PersistenceManager.
    public class viewCheckServerConnectionService : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
