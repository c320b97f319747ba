using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class EffectTipsStrengthControl : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            var main = GetComponent<ParticleSystem>().emission;

            main.rateOverTime = 8f * (Architecture<Game>.Interface.GetModel<ConfigModel>().EffectTipsStrength / 100f);

        }
    }
}
