/*
 * Contract for a farm that exposes its pet limit, its key ID and a pet eligibility check.
 */
namespace Torvibex
{
    public interface ICanFarm
    {
        void UpdataPetPreview();
        int GetFarmLimitCount();
        string GetFarmKeyID();
        bool CheckFarm(int petConfigID);
    }
}
