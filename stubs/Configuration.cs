// Stand-in for the outside RSG.Base.Configuration library, which no registry serves: it reads
// the project from the environment variables TIMECYCLE_PROJECT (the level name) and
// TIMECYCLE_COMMON (the folder that holds data/), with only the members the model calls.
using System;
using RSG.SourceControl.Perforce;

namespace RSG.Base.Configuration
{
    /// <summary>
    /// The tools configuration.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// The project being edited.
        /// </summary>
        Project Project { get; }
    }

    /// <summary>
    /// Creates the tools configuration.
    /// </summary>
    public static class ConfigFactory
    {
        /// <summary>
        /// Reads the configuration from the environment; throws when a variable is unset.
        /// </summary>
        public static IConfig CreateConfig()
        {
            return new Config(new Project(ReadVariable("TIMECYCLE_PROJECT"), new Branch(ReadVariable("TIMECYCLE_COMMON"))));
        }

        private static string ReadVariable(string Name)
        {
            string Value = Environment.GetEnvironmentVariable(Name);
            if (String.IsNullOrEmpty(Value))
            {
                throw new InvalidOperationException(String.Format("The environment variable {0} is not set.", Name));
            }
            return Value;
        }

        private class Config : IConfig
        {
            public Config(Project Project)
            {
                this.Project = Project;
            }

            public Project Project { get; private set; }
        }
    }

    /// <summary>
    /// A project: its name and its default branch.
    /// </summary>
    public class Project
    {
        public Project(string Name, Branch DefaultBranch)
        {
            this.Name = Name;
            this.DefaultBranch = DefaultBranch;
        }

        public string Name { get; private set; }
        public Branch DefaultBranch { get; private set; }

        /// <summary>
        /// Connects to source control, with the common folder as the workspace.
        /// </summary>
        public P4 SCMConnect()
        {
            return new P4(DefaultBranch.Common);
        }
    }

    /// <summary>
    /// A branch of the project.
    /// </summary>
    public class Branch
    {
        public Branch(string Common)
        {
            this.Common = Common;
        }

        /// <summary>
        /// The folder that holds the common data.
        /// </summary>
        public string Common { get; private set; }
    }
}
