/*
 * Loads and saves the manager's settings as JSON in Manager.json under the process's current
 * directory. GetConfiguration reads the file on every call and retries on IOException. When the
 * file does not exist, it writes one with default values and sets IsInitial. Save rewrites the
 * whole file, clears IsInitial and then raises ConfigurationChanged. Both methods take the same
 * instance lock, so reads and writes through this instance do not interleave. Current is not
 * cached: each read returns a new object, so edits must be passed to Save(config) to persist.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using SharedLib.Configuration;
using SharedLib.Plugins;
using Message = System.Windows.MessageBox;
using Newtonsoft.Json;

namespace Manager.Services
{
    /// <summary>
    /// The path is fixed when the instance is constructed, using whatever the current directory is
    /// at that moment.
    /// </summary>
    [Export]
    [Export(typeof(IManagerConfigurationService))]
    public class ConfigurationService : IManagerConfigurationService
    {
        /// <summary>
        ///     The configuration path.
        /// </summary>
        private readonly string configPath =
            Path.Combine(Environment.CurrentDirectory, "Manager.json");

        /// <summary>
        ///     The op lock.
        /// </summary>
        private readonly object OP_LOCK = new object();

        /// <summary>
        ///     Gets the configuration path.
        /// </summary>
        public string ConfigurationPath => configPath;

        /// <summary>
        ///     Gets the current.
        /// </summary>
        public ManagerConfig Current => GetConfiguration();

        /// <summary>
        ///     Gets a value indicating whether is initial.
        /// </summary>
        public bool IsInitial { get; protected set; }

        /// <summary>
        ///     The get configuration.
        /// </summary>
        /// <returns>
        ///     The <see cref="ManagerConfig" />.
        /// </returns>
        public ManagerConfig GetConfiguration()
        {
            // This default object is what gets written when the file is missing.
            var config = new ManagerConfig();
            lock (OP_LOCK)
            {
                // Existence is checked before opening because the OpenOrCreate below creates the
                // file. The flag therefore records whether the file existed beforehand.
                var isFileExist = File.Exists(ConfigurationPath);
                // The loop allows four attempts, with counts 0 through 3. An IOException on
                // attempt 0, 1 or 2 waits one second and retries; one on attempt 3 is rethrown. A
                // file that stays locked therefore delays the caller about three seconds before
                // the exception arrives.
                for (var attemptsCount = 0; attemptsCount <= 3; attemptsCount++)
                {
                    try
                    {
                        // FileShare.ReadWrite lets other handles stay open on the file while this
                        // one reads or writes.
                        using (var fs = new FileStream(ConfigurationPath, FileMode.OpenOrCreate,
                            FileAccess.ReadWrite, FileShare.ReadWrite))
                        {
                            if (isFileExist)
                            {
                                using (var sr = new StreamReader(fs))
                                {
                                    var serializer = new JsonSerializer
                                    {
                                        TypeNameHandling = TypeNameHandling.Auto,
                                        MissingMemberHandling = MissingMemberHandling.Ignore,
                                        DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                                        NullValueHandling = NullValueHandling.Ignore
                                    };

                                    using (var reader = new JsonTextReader(sr))
                                    {
                                        // Deserialize returns null for an empty file, and a
                                        // default config is used instead. IgnoreAndPopulate fills
                                        // members absent from the JSON with their declared default
                                        // values, and MissingMemberHandling.Ignore skips unknown
                                        // JSON members.
                                        config = serializer.Deserialize<ManagerConfig>(reader) ?? new ManagerConfig();
                                    }
                                }

                            }
                            else
                            {

                                fs.SetLength(0);
                                using (var sw = new StreamWriter(fs))
                                {
                                    // DefaultValueHandling.Ignore omits members equal to their
                                    // defaults, so the new file holds only the non-default values
                                    // of a fresh ManagerConfig.
                                    var serializer = new JsonSerializer
                                    {
                                        TypeNameHandling = TypeNameHandling.Auto,
                                        Formatting = Formatting.Indented,
                                        MissingMemberHandling = MissingMemberHandling.Ignore,
                                        DefaultValueHandling = DefaultValueHandling.Ignore,
                                        NullValueHandling = NullValueHandling.Ignore
                                    };

                                    using (var writer = new JsonTextWriter(sw))
                                    {
                                        serializer.Serialize(writer, config);
                                    }
                                }

                                // IsInitial stays true until the next Save, which lets callers
                                // tell a newly created file from a loaded one.
                                IsInitial = true;
                            }
                        }
                        // Leaves the retry loop after one successful pass.
                        break;
                    }
                    catch (IOException)
                    {
                        // error retrieving configuration
                        if (attemptsCount >= 3)
                        {
                            throw;
                        }
                        // The sleep runs while OP_LOCK is held, so other callers of this instance
                        // also wait through the retry delay.
                        Thread.Sleep(1000);
                    }
                }
            }
            // Devices is filled in for both loaded and default configs, so the returned config
            // never has a null Devices.
            if (config.Devices == null)
            {
                config.Devices = new DevicesConfig();
            }

   

            return config;
        }

        /// <summary>
        ///     The save.
        /// </summary>
        /// <param name="config">
        ///     The config.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
           public void Save(ManagerConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            // This uses the same lock as GetConfiguration, so a save does not overlap a read
            // through this instance.
            lock (OP_LOCK)
            {
                // FileMode.Create already truncates an existing file, and the whole config is
                // written fresh. Unlike reading, there is no retry here, so an IOException goes
                // straight to the caller.
                using (var fs = new FileStream(ConfigurationPath, FileMode.Create))
                {
                    fs.SetLength(0);
                    using (var sw = new StreamWriter(fs))
                    {
                        // TypeNameHandling.Auto matches the reader, so $type entries written for
                        // members whose runtime type differs from the declared type load back as
                        // those same types.
                        var serializer = new JsonSerializer
                        {
                            Formatting = Formatting.Indented,
                            MissingMemberHandling = MissingMemberHandling.Error,
                            DefaultValueHandling = DefaultValueHandling.Ignore,
                            NullValueHandling = NullValueHandling.Ignore,
                            TypeNameHandling = TypeNameHandling.Auto
                        };

                        using (var writer = new JsonTextWriter(sw))
                        {
                            serializer.Serialize(writer, config);
                        }
                    }
                }

                if (IsInitial)
                {
                    IsInitial = false;
                }
            }

            // The event fires after the file is closed and outside the lock, so a handler that
            // reads the configuration sees the saved contents.
            RaiseConfigurationChanged();
        }

        /// <summary>
        ///     The save async.
        /// </summary>
        /// <param name="config">
        ///     The config.
        /// </param>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        public Task SaveAsync(ManagerConfig config)
        {
            // Runs the synchronous Save on a thread-pool thread. Any exception, including
            // ArgumentNullException for a null config, surfaces through the returned task.
            return Task.Run(() => { Save(config); });
        }

        /// <summary>
        ///     The save async.
        /// </summary>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        public Task SaveAsync()
        {
            return Task.Run(() => { Save(); });
        }

        /// <summary>
        ///     The save.
        /// </summary>
        public void Save()
        {
            // Reads the file afresh through Current and writes it straight back, which rewrites it
            // in the save format and raises ConfigurationChanged. Edits made to objects obtained
            // earlier from Current are not included.
            Save(Current);
        }

        /// <summary>
        ///     Raise configuration changed event.
        /// </summary>
        private void RaiseConfigurationChanged()
        {
            // Handlers run synchronously on the thread that saved. For SaveAsync, that is a
            // thread-pool thread.
            ConfigurationChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        ///     The configuration changed.
        /// </summary>
        public event EventHandler<EventArgs> ConfigurationChanged;
    }
}
