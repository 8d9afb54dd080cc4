/*
 * Registers Windows event log sources at install time and adjusts the log's registry settings. The
 * log name and source come from the install wizard's appSettings, which are found by walking up
 * from this assembly's folder. Both values live in static fields that every read overwrites and
 * that Install later uses. The constructor adds one EventLogInstaller when a source is configured,
 * or six installers for the fixed product sources when none is configured. Install runs those
 * child installers first and then edits the log's registry key.
 */
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace IxbeLix.Runtime.InstallerClasses;

[EditorBrowsable(EditorBrowsableState.Never)]
[RunInstaller(true)]
public class EventLogSourceInstaller : Installer
{
    /// <summary>
    /// The configuration is read again on every construction, so the fields reflect the wizard's
    /// config as it is at that moment.
    /// </summary>
    public EventLogSourceInstaller()
    {
        ReadEventLogNameandSourcefromInstallWizardConfig();

        // A non-empty source means the wizard config supplied one. An empty source is the
        // fallback, and it registers all six fixed sources below under the same log name.
        if (_eventLogSource != string.Empty)
        {
            // installs in the proper event log
            var eventLogInstaller = new EventLogInstaller
            {
                Log = _eventLogName,
                Source = _eventLogSource
            };
            Installers.Add(eventLogInstaller);
        }
        else
        {
            //This is to handle scenario when this install-utility program is called from Setup file
            //Installer for the IxbeLix.Repository source
            var eventLogInstaller = new EventLogInstaller
            {
                Log = _eventLogName,
                Source = RepositoryEventLogSource
            };
            Installers.Add(eventLogInstaller);

            //Installer for the IxbeLix.Repository.Service source
            eventLogInstaller = new EventLogInstaller
            {
                Log = _eventLogName,
                Source = RepositoryServiceEventLogSource
            };
            Installers.Add(eventLogInstaller);

            //Installer for the IxbeLix.Runtime source
            eventLogInstaller = new EventLogInstaller
            {
                Log = _eventLogName,
                Source = RuntimeEventLogSource
            };
            Installers.Add(eventLogInstaller);

            //Installer for the IxbeLix.Runtime.Service source
            eventLogInstaller = new EventLogInstaller
            {
                Log = _eventLogName,
                Source = RuntimeServiceEventLogSource
            };
            Installers.Add(eventLogInstaller);

            //Installer for the IxbeLix.Authoring.irAuthor source
            eventLogInstaller = new EventLogInstaller
            {
                Log = _eventLogName,
                Source = irAuthorEventLogSource
            };
            Installers.Add(eventLogInstaller);

            //Installer for the IxbeLix.Admin.CatalogManager source
            eventLogInstaller = new EventLogInstaller
            {
                Log = _eventLogName,
                Source = CatalogManagerEventLogSource
            };
            Installers.Add(eventLogInstaller);

        }

    }

    /// <summary>
    /// Re-reads the config on each call and returns the log name, which is "IxbeLix" when no wizard
    /// config was found.
    /// </summary>
    public static string GetEventLogName()
    {
        ReadEventLogNameandSourcefromInstallWizardConfig();
        return _eventLogName;
    }

    /// <summary>
    /// Re-reads the config on each call and returns an empty string when no wizard config was
    /// found.
    /// </summary>
    public static string GetEventLogSourceName()
    {
        ReadEventLogNameandSourcefromInstallWizardConfig();
        return _eventLogSource;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ReadEventLogNameandSourcefromInstallWizardConfig()
    {
        //Methode to read from IxbeLix installation wizard's config file
        try
        {
            var thisAssemblyDirectory = Path.GetDirectoryName(typeof(EventLogSourceInstaller).GetTypeInfo().Assembly.Location);

            // Walks from the assembly's directory up to the root. A level matches when it is
            // itself named InstallUtilities or has a direct subdirectory of that name. For
            // example, if the assembly is in Prod\bin and Prod holds InstallUtilities, the wizard
            // is looked for as Prod\SuiteInstallWizardApp.exe, at the matching level rather than
            // inside the subdirectory.
            for (var directoryEntry = new DirectoryInfo(thisAssemblyDirectory); directoryEntry != null; directoryEntry = directoryEntry.Parent)
            {
                var found = false;
                if (StringCompare.AreEqual(directoryEntry.Name, InstallUtilitiesDirName, true))
                {
                    found = true;
                }
                else
                {
                    foreach (var subDirEntry in directoryEntry.GetDirectories())
                    {
                        if (StringCompare.AreEqual(subDirEntry.Name, InstallUtilitiesDirName, true))
                        {
                            found = true;
                            break;
                        }
                    }
                }

                if (found)
                {
                    var setupExePath = Path.Combine(directoryEntry.FullName, InstallWizardName);

                    // The first matching level ends the search. If the wizard is not there, no
                    // higher level is tried and the defaults at the end apply.
                    if (!File.Exists(setupExePath))
                        break;

                    // Any exception raised here or during the directory search lands in the catch,
                    // which also yields the defaults.
                    var setupConfig = ConfigurationManager.OpenExeConfiguration(setupExePath);
                    _eventLogName = setupConfig.AppSettings.Settings[EventLogNameKey].Value;
                    _eventLogSource = setupConfig.AppSettings.Settings[EventLogSourceNameKey].Value;

                    // Returning here skips the default assignments that follow.
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            var test = ex.Message;
            _eventLogName = "IxbeLix";
            _eventLogSource = string.Empty;
        }

        // Reached when no level matched or the wizard exe was absent: the log is "IxbeLix" and
        // there is no source.
        _eventLogName = "IxbeLix";
        _eventLogSource = string.Empty;
    }

    /// <summary>
    /// base.Install runs the child EventLogInstallers first, which register the sources and their
    /// log. Opening the log's registry key afterwards depends on this order.
    /// </summary>
    public override void Install(IDictionary stateSaver)
    {
        base.Install(stateSaver);
        const string registryKeyLocalMachine = @"SYSTEM\CurrentControlSet\Services\EventLog\";

        var registryKey = registryKeyLocalMachine + _eventLogName;

        // The key is opened writable under HKLM. If it is still absent, installation fails with a
        // RuleException.
        var eventRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKey, true);
        if (eventRegistryKey == null)
            throw new RuleException("Key does not exist: " + registryKey);

        var maxSize = eventRegistryKey.GetValue("MaxSize");
        // Only a missing MaxSize, or one equal to exactly 524288, is replaced with
        // MaxRegistryKeySize (16777216). Any other value, such as 1048576, is left as set.
        if (maxSize == null || Convert.ToDecimal(maxSize) == 524288)
            eventRegistryKey.SetValue("MaxSize", MaxRegistryKeySize);

        // Retention is always written, with RetentionDays (0).
        eventRegistryKey.SetValue("Retention", RetentionDays);
    }

    /// <summary>
    /// Fixed source names that the constructor registers together when the wizard config supplies
    /// no source.
    /// </summary>
    public const string RepositoryEventLogSource = "IxbeLix.Repository";
    public const string RepositoryServiceEventLogSource = "IxbeLix.Repository.Service";
    public const string RuntimeEventLogSource = "IxbeLix.Runtime";
    public const string RuntimeServiceEventLogSource = "IxbeLix.Runtime.Service";
    public const string irAuthorEventLogSource = "IxbeLix.Authoring.irAuthor";
    public const string CatalogManagerEventLogSource = "IxbeLix.Admin.CatalogManager";

    private const string InstallUtilitiesDirName = "InstallUtilities";
    private const string InstallWizardName = "SuiteInstallWizardApp.exe";
    private const string EventLogNameKey = "EventLogName";
    private const string EventLogSourceNameKey = "EventLogSource";
    private const int MaxRegistryKeySize = 16777216;
    private const int RetentionDays = 0;

    /// <summary>
    /// These fields are shared by all instances and by the static getters, and each config read
    /// replaces both.
    /// </summary>
    private static string _eventLogName = "IxbeLix";
    private static string _eventLogSource = string.Empty;
}
