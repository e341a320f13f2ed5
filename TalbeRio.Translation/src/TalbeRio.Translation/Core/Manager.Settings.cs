/*
 * Reads and writes the configuration record and named settings kept in two EPiServer Dynamic Data
 * Stores, "GLConfig" and "GLSetting", each obtained through GetDBMethods.getStore. The readers
 * share one recovery pattern: if a query throws, the store definition is checked against the
 * current type mapping, remapped, committed and refreshed when they differ, and the query then
 * runs once more. Setting values are strings, booleans are written as "1" or "0", and a write
 * replaces every record of that name with the new one.
 */
using EPiServer.Data.Dynamic;
using EPiServer.PlugIn;
using TalbeRio.Translation.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.Core {
    public partial class Manager {
        /// <summary>
        /// Looks up the record whose type is "default"; logs and returns null when none exists or
        /// when an exception escapes the retry query, the trimming or the upgrade.
        /// </summary>
        public static GLConfiguration getConfiguration() {
            GLConfiguration config = null;
            try {
                DynamicDataStore store = GetDBMethods.getStore("GLConfig");
                try {
                    config = store.Items<GLConfiguration>().Where(configuration => configuration.type == "default").FirstOrDefault();

                } catch (Exception) {
                    // When validation passes, no remap happens and the query is simply retried, so
                    // a persistent error reaches the outer catch.
                    if (!store.StoreDefinition.ValidateAgainstMappings(typeof(GLConfiguration), false)) {
                        logInfo("remapping config store", "getConfiguration()");
                        store.StoreDefinition.Remap(typeof(GLConfiguration));
                        store.StoreDefinition.CommitChanges();
						store.Refresh();
                    }
                    config = store.Items<GLConfiguration>().Where(configuration => configuration.type == "default").FirstOrDefault();
                }

                if (config == null)
                {
                    logError("config null", "GetConfiguration()");
                    return null;
                }
                else if (config.pdurl != null && config.pdurl.EndsWith("/"))
                {
                    // Removes one trailing slash, so "api/" becomes "api" and "api//" becomes
                    // "api/".
                    config.pdurl = config.pdurl.Remove(config.pdurl.Length - 1);
                }

                // A record whose dbVersion is below CURRENT_DB_VERSION is handed to upgradeDB, and
                // its result is returned instead of the stored record.
                if (config.dbVersion < GetDBMethods.CURRENT_DB_VERSION)
                {
                    return GetDBMethods.upgradeDB(config);
                }
                else if (config != null)
                {
                    return config;
                }
            } catch (Exception e)
			{
                logError("Exception getting config", e);
			}

			return null;
        }


        /// <summary>
        /// Retrieves the GLSetting Dynamic Data Store and selects all settings out of the store
        /// </summary>
        /// <returns>a list of all GL Settings in Episerver</returns>
        public static List<GLSetting> getGLSettings() {
			DynamicDataStore store = GetDBMethods.getStore("GLSetting");

            List<GLSetting> settings = new List<GLSetting>();
			try {
                // Loads every setting into memory; if the retry after a remap also throws, the
                // exception reaches the caller.
                settings = store.Items<GLSetting>().Select(items => items).ToList();
				
			} catch (Exception)
            {
                if (!store.StoreDefinition.ValidateAgainstMappings(typeof(GLSetting),false))
				{
						store.StoreDefinition.Remap(typeof(GLSetting));
						store.StoreDefinition.CommitChanges();
						store.Refresh();
				}

				settings = store.Items<GLSetting>().Select(items => items).ToList();
			}

			return settings;
        }


        /// <summary>
        /// A null list falls back to the store query for the single name; otherwise only the given
        /// list is searched, so one getGLSettings result can serve many lookups. If several entries
        /// share the name, the first one wins.
        /// </summary>
        public static string getGLSettingValue(string name, List<GLSetting> settings)
        {
            if (settings == null)
            {
                return getGLSettingValue(name);
            }

            GLSetting gLSetting = settings.Where(s => s.name.Equals(name)).FirstOrDefault();
            if (gLSetting == null)
            {
                return null;
            }
            return gLSetting.value;
        }


        /// <summary>
        /// Reads the value of a single GL setting from the store, remapping the store if its schema is out of date
        /// </summary>
        /// <returns>the setting's value, or null if it does not exist</returns>
        public static string getGLSettingValue(string name)
        {
			DynamicDataStore store = GetDBMethods.getStore("GLSetting");
			GLSetting setting = null;
			try
            {

                setting = store.Items<GLSetting>().Where(items => items.name.Equals(name)).FirstOrDefault();
			} catch (Exception) {
                // A failing retry is logged and null is returned, the same result as a setting
                // that does not exist.
                try
                {
                    if (!store.StoreDefinition.ValidateAgainstMappings(typeof(GLSetting), false))
                    {
                        store.StoreDefinition.Remap(typeof(GLSetting));
                        store.StoreDefinition.CommitChanges();
                        store.Refresh();
                    }

                    setting = store.Items<GLSetting>().Where(items => items.name.Equals(name)).FirstOrDefault();
			} catch (Exception e) {
                    log(LogEntrySeverity.Error,"Error getting settings", "getGLSettingValue("+name+")",e);
			}
		}

		if (setting != null)
			{
				return setting.value;
			}

			return null;
        }


        public static void addOrUpdateGLSettings(string name, bool value)
        {
            // For example, true is stored as "1" and false as "0".
            addOrUpdateGLSettings(new GLSetting() { name = name, value = value ? "1" : "0" });
        }
        public static void addOrUpdateGLSettings(string name, string value)
        {
            addOrUpdateGLSettings(new GLSetting() { name = name, value = value });
        }


        /// <summary>
        /// adds a new GL setting to EPiServer and if it already exists, updates it with the new value
        /// </summary>
        public static void addOrUpdateGLSettings(GLSetting newSetting)
        {
			DynamicDataStore store = GetDBMethods.getStore("GLSetting");
			// This lookup has no remap recovery, so a query exception here reaches the caller.
			List<GLSetting> settings = store.Items<GLSetting>().Where(items => items.name.Equals(newSetting.name)).ToList();

			// All matching records are deleted before the save, so even duplicates collapse to one
			// record for the name; both branches save the same object.
			if (settings != null && settings.Count > 0)
			{
				foreach (GLSetting setting in settings)
				{
					store.Delete(setting);

				}
				store.Save(newSetting);
			} else {
				store.Save(newSetting);
			}
		}
	}
}
