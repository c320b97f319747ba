using QFramework;

namespace Torvibex
{
    /// <summary>
    /// 成就唯一ID生成工具
    /// </summary>
    public class GuidUtility : IUtility
    {
        /// <summary>
        /// 生成唯一ID
        /// </summary>
        /// <param name="title">成就标题</param>
        /// <returns>唯一ID字符串</returns>
        public string GetGuid(string title)
        {
            return title + System.Guid.NewGuid().ToString();
        }
    }

}
