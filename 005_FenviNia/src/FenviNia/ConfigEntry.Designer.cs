namespace FenviNia
{
    public class ConfigEntry {
        public string Key = "";
        public string Value = "";
        public ConfigEntry() {
        }
    }
}
