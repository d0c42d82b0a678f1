using System.Collections.Generic;
using System.Linq;
using Config;
using Random = UnityEngine.Random;

namespace Victims
{
    /// <summary>
    /// Chooses which victim config to design from: the special victim whose InternalID is the given
    /// id, or else a random one of the random victims.
    /// </summary>
    public class VictimPicker
    {
        public VictimDesign PickVictimDesign(IList<VictimConfig> randomVictims, IList<VictimConfig> specialVictims, int? victimID)
        {
            VictimConfig config;
            if (victimID.HasValue)
            {
                // Special victim IDs are whole numbers; a map naming an ID that no special victim has
                // is an error.
                string id = victimID.Value.ToString();
                config = specialVictims.First(v => v.InternalID == id);
            }
            else
            {
                config = randomVictims[Random.Range(0, randomVictims.Count)];
            }

            return new VictimDesigner(config).DesignVictim();
        }
    }
}
