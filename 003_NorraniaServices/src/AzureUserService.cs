namespace Norrania.Services {
    using System;
    using System.IO;
    using System.Reflection;
    using Norrania.Entities;
    using Norrania.Repositories;
    using Norrania.Repositories.Files;

    public class AzureUserService {
        public AzureUserService() {
            // Resolved beside the executing assembly, so the path doesn't depend on the working
            // directory.
            FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"userInfo.xml");
            _repository = new AzureUserDataContractRepository(FileName);
        }

        public AzureUserService(IAzureUserRepository repository) {
            _repository = repository;
        }

        public String FileName { get; private set; }

        public AzureUser LoadUser() {
            // Writing a blank user first means the repository always finds a file to read on first
            // run. An injected repository has no file name here and is read as it is.
            if (this.FileName != null && !File.Exists(this.FileName)) Save(new AzureUser());
            return _repository.LoadUser();
        }

        public void Save(AzureUser user) {
            if (user == null) throw new ArgumentNullException("user");

            _repository.Save(user);
        }

        #region Fields

        private readonly IAzureUserRepository _repository;

        #endregion
    }
}
