/*
 * Finishes work on every tree object whose current stage is named inactive; objects with no
 * current stage are skipped by the null-conditional.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace game
{
    public class GrowUpTree : MonoBehaviour
    {
        public void grow()
        {
            foreach(CUniversalObject el in CLevelController.Instance.objects_list)
            {
                if(el.Name == "tree" && el.config.getCurrentStage()?.StageName == "inactive")
                {
                    el.finishWorking(null);
                }
            }
        }
    }
}
