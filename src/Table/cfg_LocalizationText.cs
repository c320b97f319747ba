/*
 * Language codes: 0 English, 1 Simplified and 2 Traditional Chinese.
 */
using Luban;

namespace cfg.local
{ 
/// <summary>
/// 多语言类型，注意：如果类型改动会影响表格数据类型识别
/// </summary>
public enum LanguageType
{
    English = 0,
    简体 = 1,
    繁體 = 2,
}

}
