/*
 * Contract for storing and retrieving a single AzureUser without any key.
 */
using Norrania.Entities;

namespace Norrania.Repositories
{
    public interface IAzureUserRepository
    {
        void Save(AzureUser user);

        AzureUser LoadUser();
    }
}
