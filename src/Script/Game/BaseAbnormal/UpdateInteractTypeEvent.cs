namespace Torvibex
{
	/// <summary>
	/// 当交互的内容发生变化，需要对交互做更新时，发送该事件
	/// </summary>
	public class UpdateInteractTypeEvent
	{
		public ICanInteract canInteract;
	}
}
