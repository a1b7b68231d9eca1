/*
 * Wraps a running process for display, filling notifying properties from an ICoreProcess snapshot.
 * This covers ids, name, priority, processor times, working directory, start time and the main
 * module's company, description, file name, version and icon bytes. The view model can also
 * produce a TaskProcess carrying only the name, command line, executable path and working
 * directory. Setters are internal, so outside the assembly the values are read-only.
 */
using System;
using System.ComponentModel.Composition;
using CoreLib.Diagnostics;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    public class ProcessViewModel : SelectViewModelBaseOfType<ProcessViewModel, NullView>, ISourceConverter<ICoreProcess>, ISourceConverter<TaskProcess>
    {
        #region Fields

        private byte[] icon;
        private int processId;
        private int parentId;
        private int priority;
        private string processName;
        private string fileName;
        private string fileVersion;
        private string description;
        private string company;
        private string commandLine;
        private string currentDirectory;
        /// <summary>
        /// CpuUsage and IsClientProcess are not filled by FromSource; they keep their defaults of 0
        /// and false until assigned inside the assembly.
        /// </summary>
        private double cpuUsage;
        private TimeSpan userProcessorTime;
        private TimeSpan totalProcessorTime;
        private DateTime startTime;
        private bool isClientProcess;

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor fills every property from the given process at once, so a null process
        /// throws ArgumentNullException.
        /// </summary>
        public ProcessViewModel(ICoreProcess process)
        {
            FromSource(process);
        }
        #endregion

        #region Properties

        public byte[] Icon { get => icon; internal set => SetProperty(ref icon, value); }

        public int ProcessId { get => processId; internal set => SetProperty(ref processId, value); }

        public int ParentId { get => parentId; internal set => SetProperty(ref parentId, value); }

        public int Priority { get => priority; internal set => SetProperty(ref priority, value); }

        public string ProcessName { get => processName; internal set => SetProperty(ref processName, value); }

        public string FileName { get => fileName; internal set => SetProperty(ref fileName, value); }

        public string Description { get => description; internal set => SetProperty(ref description, value); }

        public string CompanyName { get => company; internal set => SetProperty(ref company, value); }

        public string CommandLine { get => commandLine; internal set => SetProperty(ref commandLine, value); }

        public string FileVersion { get => fileVersion; internal set => SetProperty(ref fileVersion, value); }

        public double CpuUsage { get => cpuUsage; internal set => SetProperty(ref cpuUsage, value); }

        public TimeSpan TotalProcessorTime { get => totalProcessorTime; internal set => SetProperty(ref totalProcessorTime, value); }

        public TimeSpan UserProcessorTime { get => userProcessorTime; internal set => SetProperty(ref userProcessorTime, value); }

        public string CurrentDirectory { get => currentDirectory; internal set => SetProperty(ref currentDirectory, value); }

        public DateTime StartTime { get => startTime; internal set => SetProperty(ref startTime, value); }

        public bool IsClientProcess { get => isClientProcess; internal set => SetProperty(ref isClientProcess, value); }
        #endregion

        #region Methods

        public void FromSource(ICoreProcess source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Properties are copied one at a time through their setters, so each change raises its
            // own notification.
            CommandLine = source.CommandLine;
            ParentId = source.ParentId;
            ProcessId = source.Id;
            ProcessName = source.ProcessName;
            // The source's BasePriority becomes Priority here.
            Priority = source.BasePriority;
            UserProcessorTime = source.UserProcessorTime;
            TotalProcessorTime = source.TotalProcessorTime;
            CurrentDirectory = source.CurrentDirectory;
            StartTime = source.StartTime;

            // The module fields are read through source.MainModule each time, and the icon is kept
            // as the raw bytes from IconData.
            CompanyName = source.MainModule.CompanyName;
            Description = source.MainModule.Description;
            FileName = source.MainModule.FileName;
            FileVersion = source.MainModule.FileVersion;
            Icon = source.MainModule.IconData;
        }

        public ICoreProcess ToSource()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Implemented explicitly, so it is reached only through an
        /// ISourceConverter&lt;TaskProcess&gt; reference; the public ToSource is the ICoreProcess
        /// one.
        /// </summary>
        TaskProcess ISourceConverter<TaskProcess>.ToSource()
        {
            // Only four fields carry over: ProcessName becomes Name, CommandLine becomes
            // Arguments, FileName stays FileName and CurrentDirectory becomes WorkingDirectory.
            // Ids, times and module data are dropped.
            TaskProcess process = new TaskProcess();
            process.Name = ProcessName;
            process.Arguments = CommandLine;
            process.FileName = FileName;
            process.WorkingDirectory = CurrentDirectory;

            return process;
        }

        public void FromSource(TaskProcess source)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
