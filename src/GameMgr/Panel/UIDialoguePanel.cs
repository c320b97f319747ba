/*
 * Declares event payloads for dialogue start, end and exit, and for switching and confirming an
 * option, plus the data passed when the dialogue panel opens.
 */
namespace Torvibex
{
    using QFramework;

    public class UIDialoguePanelEvent_StartDialogue
    {
        public int DialogueID;
    }

    public class UIDialoguePanelEvent_EndDialogue
    {
        public int DialogueID;
    }

    public class UIDialoguePanelEvent_ExitDialogue
    {
        public int DialogueID;
    }

    public class UIDialoguePanelEvent_SwitchOption
    {
        public int Index;
    }

    public class UIDialoguePanelEvent_EnterOption
    {
        public int Index;
    }

    public class UIDialoguePanelData : UIPanelData
    {
        public int DialogueID;
        public int NpcID;
        public bool IsShowDaily;
    }
}
