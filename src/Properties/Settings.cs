/*
 * Adds a constructor that hooks SettingsSaving, so every Save re-assigns each loaded property
 * value just before it is written.
 */
using System.Configuration;

namespace jalvivik.client.Properties
{
    internal sealed partial class Settings
    {
        public Settings()
        {
            // Mono 保存时把仍是默认值的设置写成空值，故保存前把每个值重新赋一遍
            this.SettingsSaving += (sender, e) =>
            {
                foreach (SettingsPropertyValue value in this.PropertyValues)
                {
                    // This runs on every Save, including the one MiniForm makes when its checkbox
                    // toggles.
                    value.PropertyValue = value.PropertyValue;
                }
            };
        }
    }
}
