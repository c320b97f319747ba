/*
 * Stores the chosen language in the config model, then sends an empty ChangeLanguageEvent to
 * notify registered listeners.
 */
using QFramework;

namespace Torvibex
{
    public class ChangeLanguageEvent
    {
    }
    public class Command_ChangeLanguage : AbstractCommand
    {
        public int LanguageType;
        protected override void OnExecute()
        {
            this.GetModel<ConfigModel>().SetLanguageValue(LanguageType);
            TypeEventSystem.Global.Send(new ChangeLanguageEvent());
        }
    }
}
