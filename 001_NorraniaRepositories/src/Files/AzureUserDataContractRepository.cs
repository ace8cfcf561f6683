/*
 * Stores one AzureUser in a file as DataContract XML and reads it back. Save and LoadUser share
 * only the path given to the constructor, so LoadUser returns the last user that Save wrote.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Norrania.Entities;

namespace Norrania.Repositories.Files
{
    public class AzureUserDataContractRepository : IAzureUserRepository
    {
        private readonly string _fileName;

        public AzureUserDataContractRepository(string fileName)
        {
            _fileName = fileName;
        }


        public void Save(AzureUser user)
        {
            if (user == null) throw new ArgumentNullException("user");

            // FileMode.Create truncates any existing file, so each Save replaces the previous user
            // instead of appending to it.
            using (var writer = new FileStream(_fileName, FileMode.Create, FileAccess.Write))
            {
                var serializer = new DataContractSerializer(typeof(AzureUser));
                serializer.WriteObject(writer, user);
            }
        }

        public AzureUser LoadUser()
        {
            // FileMode.Open throws FileNotFoundException when nothing has been saved to this path
            // yet.
            using (var reader = new FileStream(_fileName, FileMode.Open, FileAccess.Read))
            {
                var serializer = new DataContractSerializer(typeof(AzureUser));
                return (AzureUser)serializer.ReadObject(reader);
            }
        }
    }
}
