using System.Collections.Generic;

namespace Norrania.Entities
{
    /// <summary>
    /// The client's local user and the projects it syncs.
    /// </summary>
    public class AzureUser
    {
        public AzureUser()
        {
            Projects = new List<AzureSyncProject>();
        }

        public List<AzureSyncProject> Projects { get; set; }
    }
}
