/*
 * Keeps the per-user column-visibility flags of the results table through ApplicationSettingsBase,
 * behind one shared, Synchronized instance.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace SolvoVel.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // Видимость столбцов таблицы результатов; на первом запуске null, его заполняет Main.
        [UserScopedSetting]
        public StringCollection resultsTableSettings
        {
            // The indexer key must match the property name, since the settings provider stores the
            // value under it.
            get { return (StringCollection)this["resultsTableSettings"]; }
            set { this["resultsTableSettings"] = value; }
        }
    }
}
