// Stand-in for the host SDK (VideoOS.Platform.Background and .Client): plugin parts that the host runs.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public virtual List<EnvironmentType> TargetEnvironments { get { return new List<EnvironmentType>(); } }
    }
}

namespace VideoOS.Platform.Client
{
    public abstract class ViewItemPlugin
    {
    }

    public abstract class OptionsDialogPlugin
    {
    }

    public abstract class SidePanelPlugin
    {
    }

    public abstract class WorkSpacePlugin
    {
    }
}
