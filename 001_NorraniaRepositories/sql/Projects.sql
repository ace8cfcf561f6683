CREATE TABLE Projects (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    FriendlyName nvarchar(256) NOT NULL,
    AccountName nvarchar(256) NOT NULL,
    SharedKey nvarchar(256) NOT NULL,
    ContainerName nvarchar(63) NOT NULL
);

CREATE TABLE UsersInProjects (
    UserId uniqueidentifier NOT NULL,
    ProjectId uniqueidentifier NOT NULL
);
