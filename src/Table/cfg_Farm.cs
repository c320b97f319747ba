/*
 * Farm phases: 1 for working and 2 for waiting.
 */
using Luban;

namespace cfg.farm
{ 
public enum FarmPhaseType
{
    Work = 1,
    Wait = 2,
}

}
