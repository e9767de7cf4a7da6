using System.Linq;
using game;
using UnityEngine;

namespace Tests
{
    /// <summary>What a level's tests look at: the level controller, an object by name, the stock, a worker by its target.</summary>
    public abstract class InLevel
    {
        protected static CLevelController Level { get { return CLevelController.Instance; } }
        protected static CUniversalObject Uni(string name) { return Level.getUniObject(name); }
        protected static int Stock(Sprite s) { return Level.resource[s]; }
        /// <summary>
        /// Null while no worker has this target; with several, the first in getWorkers order wins.
        /// </summary>
        protected static CWorker Worker(CUniversalObject target) { return CUnitController.Instance.getWorkers().FirstOrDefault(w => w.getTarget() == target); }
    }
}
