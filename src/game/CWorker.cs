/*
 * Drives a worker unit that walks out to a CUniversalObject, works there and returns home, and
 * mirrors each phase as triggers on the layer-0 animator of its child "image". addTarget starts a
 * trip, and Arrived hands the worker to the target's startWorking. StopWorking collects the
 * target's stage income into bag and sends the worker home, and arriving home deposits the bag
 * with CLevelController. Scares from enemies, towers or road problems drop the current target and
 * send the worker home in panic. While idle with walking_wait_state set, it wanders between random
 * free waypoints at walk_speed, and run_speed is kept aside for real trips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
    public class CWorker : CPeople
    {
        /// <summary>
        /// When true, an idle worker wanders between random free waypoints at walk_speed instead of
        /// waiting still.
        /// </summary>
        public bool walking_wait_state = false;
        /// <summary>
        /// Speed used for trips and panic; it is captured from the base speed in Start and updated
        /// by setSpeed, so wandering at walk_speed does not lose it.
        /// </summary>
        private float run_speed;
        [SerializeField]
        private float walk_speed;

        public float idle_after_work_time = 1.5f;

        /// <summary>
        /// When true, the worker is hidden while it waits at home and shown again when addTarget
        /// sends it out.
        /// </summary>
        public bool invisible_wait_state = true;
        public readonly bool is_bag = true;
        public E_PEOPLE_TYPE hero_type;

        public bool isInactiv = true;

        /// <summary>
        /// Current job; null while idle or going home. StopWorking and removeTarget act only when
        /// called with this same object.
        /// </summary>
        private CUniversalObject target;

        /// <summary>
        /// Income collected at the end of a job, carried until the worker arrives home; null means
        /// empty-handed.
        /// </summary>
        private ResourceList bag = null;

        private Slider timing_slider;
        private float workTime;
        private float startWorkTime;

        private GameObject starRenderer;
        /// <summary>
        /// Rotation recorded in Awake and reapplied every Update so the star keeps its orientation
        /// however the worker turns.
        /// </summary>
        private Quaternion starDirection;

        private Animator StateMashine;
        public static readonly int trigerGoToWork = Animator.StringToHash("GoToWork");
        public static readonly int trigerResetTask = Animator.StringToHash("ResetTask");
        public static readonly int trigerFinishWork = Animator.StringToHash("FinishWork");
        public static readonly int trigerFinishWorkWithBag = Animator.StringToHash("FinishWorkWithBag");
        public static readonly int trigerEnemyHit = Animator.StringToHash("EnemyHit");
        public static readonly int trigerEnemyMagick = Animator.StringToHash("EnemyMagick");
        public static readonly int trigerArived = Animator.StringToHash("Arived");
        public static readonly int trigerArivedHome = Animator.StringToHash("ArivedHome");
        public static readonly int trigerKill = Animator.StringToHash("Kill");
        public static readonly int trigerEnemyFree = Animator.StringToHash("EnemyFree");
        public static readonly int trigerWin = Animator.StringToHash("Win");
        public static readonly int trigerSadWin = Animator.StringToHash("SadWin");
        public static readonly int trigerFight = Animator.StringToHash("Fight");

        public static readonly int stateGoBack = Animator.StringToHash("GoBack");
        public static readonly int stateInHome = Animator.StringToHash("InHome");
        protected ToolsActivator toolsActivator;

        protected bool isScary = false;

        private bool isDance = false;

        /// <summary>
        /// Free means active, without a job, and in the GoBack or InHome state on layer 0, so a
        /// worker that is still working is not counted.
        /// </summary>
        public bool isFreeState()
        {
            AnimatorStateInfo animState = StateMashine.GetCurrentAnimatorStateInfo(0);
            if (isInactiv == false
                && target == null
                && (animState.shortNameHash == stateGoBack || animState.shortNameHash == stateInHome))
            {
                return true;
            }
            return false;
        }

        public bool isWorkerInPanic()
        {
            // The panic flag is cleared once the worker is in InHome, so this call both queries
            // and updates it.
            isScary &= !isWorkerSafe();
            return isScary;
        }

        public bool isWorkerSafe()
        {
            return StateMashine.GetCurrentAnimatorStateInfo(0).shortNameHash == stateInHome;
        }

        public AnimatorStateInfo getCurrentStateInfo()
        {
            return StateMashine.GetCurrentAnimatorStateInfo(0);
        }
        
        /// <summary>
        /// Every trigger passes through here, so the tools are set ready before the animator
        /// changes state.
        /// </summary>
        public void setStateTrigger(int t)
        {
            toolsActivator.SetReady();
            StateMashine.SetTrigger(t);
        }

        /// <summary>
        /// Reads false and ignores writes when the worker has no "star" child.
        /// </summary>
        public bool starActive
        {
            get { return starRenderer ? starRenderer.activeSelf : false; }
            set { if (starRenderer) { starRenderer.SetActive(value); } }
        }

        public void setSpeed(float _new_speed)
        {
            run_speed = _new_speed;

            // A wandering idle worker keeps walk_speed; the new value is stored in run_speed and
            // applied on the next addTarget or ScareMe.
            if (!walking_wait_state || !isFreeState())
            {
                speed = _new_speed;
            }
        }

        void Awake()
        {
            Transform star_tmp = transform.Find("star");
            if (!star_tmp)
            {
                return;
            }
            starRenderer = star_tmp.gameObject;
            starDirection = starRenderer.transform.rotation;
        }

        protected new void Start()
        {
            StateMashine = CommonIncludes.getChildGameObject(gameObject, "image").
                GetComponent<Animator>();

            base.Start();

            // The "timing" slider is optional and stays hidden until SetWorkAnimation shows it.
            if (CommonIncludes.getChildGameObject(gameObject, "timing"))
            {
                timing_slider = CommonIncludes.getChildGameObject(gameObject, "timing").
                    GetComponent<Slider>();
                timing_slider.gameObject.SetActive(false);
            }

            if (invisible_wait_state)
            {
                setVisible(false);
            }

            // Faces the worker toward a point one unit below it.
            nextDirection(transform.position - new Vector3(0, 1), true);
            run_speed = speed;
            if (walking_wait_state)
            {
                speed = walk_speed;
                moveTo(CWaypoins.Instance.getRandomFreePoint());
            }

            toolsActivator = gameObject.GetComponentInChildren<ToolsActivator>();
        }

        new void Update()
        {
            
            if (timing_slider && timing_slider.IsActive())
            {
                // Fraction of the job done; for example, 1 second into a 4-second job gives 0.25.
                timing_slider.value = (Time.time - startWorkTime) / workTime;
            }

            base.Update();
            if (starRenderer)
            {
                starRenderer.transform.rotation = starDirection;
            }
        }

        public void setDanceState(bool isHappy)
        {
            // isDance is never cleared here, so from now on goHome does nothing and the worker
            // stays where it is.
            isDance = true;
            pauseMove(true);
            nextDirection(transform.position - new Vector3(0,1), false);
            // ResetTask fires first so the animator leaves any job state before Win or SadWin.
            setStateTrigger(trigerResetTask);
            if (isHappy)
            {
                setStateTrigger(trigerWin);
            }
            else
            {
                setStateTrigger(trigerSadWin);
            }
            
        }
        
        public void addTarget(CUniversalObject _target, Vector3 _offset)
        {
            // A worker that already carries a bag is redirected without GoToWork and keeps its
            // carrying state; YankeeBuilding uses this to send bag carriers to its helper object.
            if (bag == null)
            {
                setStateTrigger(trigerGoToWork);
            }
            target = _target;
            // Restores run speed, since wandering may have lowered speed to walk_speed.
            speed = run_speed;
            moveTo(target.getPlacePos(), _offset);
            setVisible(true);
        }
        

        public CUniversalObject getTarget()
        {
            return target;
        }

        public void removeTarget(CUniversalObject _target)
        {
            // Ignored unless the given object is the current job, so calls about a previous target
            // do nothing.
            if (target != _target)
            {
                return;
            }

            if (timing_slider)
            {
                timing_slider.gameObject.SetActive(false);
            }
            setStateTrigger(trigerResetTask);
            target = null;

            goHome();
        }

        
        public void StopWorking(CUniversalObject obj)
        {
            if (obj != target)
            {
                // Ignore request if we are chasing another target
                // we can land here if its works with prevoius one
                return;
            }

            if(timing_slider != null)
            {
                timing_slider.gameObject.SetActive(false);
            }

            // Target must still be set here because the income is read from it; it is cleared only
            // after goHome.
            if (GetResoursesFromTarget())
            {
                setStateTrigger(trigerFinishWorkWithBag);

            }
            else
            {
                setStateTrigger(trigerFinishWork);
            }
            
            goHome();
            target = null;
        }

        public virtual void ScareMe(CEnemy _enemy = null)
        {
            // A worker that is already panicking or already home ignores further scares.
            if (isScary)
            {
                return;
            }
            if (isInHome())
            {
                return;
            }
            // An armed worker hands the scare to its FightingWeapon and keeps its current
            // behaviour.
            if (gameObject.GetComponent<FightingWeapon>())
            {
                gameObject.GetComponent<FightingWeapon>().tryToScare(_enemy);
                return;
            }
            speed = run_speed;
            isScary = true;
            // Clears any pending EnemyFree before moveBackPanic sets it again.
            StateMashine.ResetTrigger(trigerEnemyFree);
            
            // The job is released through the unit controller; with no target this passes null.
            CUnitController.Instance.removeWorkerTarget(target,false);            
            moveBackPanic();
        }

        public virtual void FreeMe()
        {
            setStateTrigger(trigerFinishWork);
            goHome();
        }

        protected void moveBackPanic()
        {
            // EnemyHit and EnemyFree are both set in one call, and the animator consumes them as
            // its transitions allow.
            setStateTrigger(trigerEnemyHit);
            
            setStateTrigger(trigerEnemyFree);
            

            // The scare particles stay on until Arrived turns them off at home.
            setEffectByName("scary_particle", true);
            goHome();
        }

        protected void putToSleep()
        {
            setStateTrigger(trigerEnemyMagick);
            pauseMove(true);
        }

        public override void setVisible(bool b)
        {
            base.setVisible(b);
            if (starRenderer)
            {
                starRenderer.GetComponent<Renderer>().enabled = b;
            }
        }

        private bool GetResoursesFromTarget()
        {
            if (!target)
            {
                return false;
            }
            ResourceList income = target.config.getCurrentStage().Incom.Resources;
            CLevelController.Instance.AddHidenResources(income);
            
            // Null or empty income returns false, so StopWorking fires FinishWork instead of
            // FinishWorkWithBag.
            if(income == null || income.isEmpty())
            {
                return false;
            }
            // Level bonuses are applied before the income is credited or bagged.
            income = CLevelController.Instance.UseAllIncomeResourcesBonus(income);
            
            // Without a bag the income is credited at once and false is returned; with a bag it is
            // held until the worker arrives home.
            if (!is_bag)
            {
                CLevelController.Instance.AddResource(income);
            }
            else
            {
                bag = income;
            }

            return is_bag;
        }

        /// <summary>
        /// Runs a scripted round with fixed delays: the worker goes out, comes back after 15
        /// seconds, goes out again, then cancels with ResetTask after 5 seconds.
        /// </summary>
        IEnumerator Test()
        {
            
            setVisible(true);
            yield return new WaitForSeconds(2f);
            
            setStateTrigger(trigerGoToWork);
            setVisible(true);
            moveTo(6);

            yield return new WaitForSeconds(15f);
            
            setStateTrigger(trigerFinishWork);
            goHome();

            yield return new WaitForSeconds(7f);

            setStateTrigger(trigerGoToWork);
            
            setVisible(true);
            moveTo(6);

            yield return new WaitForSeconds(5f);

            setStateTrigger(trigerResetTask);
            
            goHome();

            
        }


        /// <summary>
        /// Plays the work clip on animator layer 1 and restarts the slider timing; animationTime
        /// should be positive because Update divides by it.
        /// </summary>
        public void SetWorkAnimation(string animationName, float animationTime)
        {
            toolsActivator.SetReady();
            StateMashine.Play(animationName, 1);
            if (timing_slider) timing_slider.gameObject.SetActive(true);
            startWorkTime = Time.time;
            workTime = animationTime;
        }


        override protected void Arrived()
        {
            Debug.Log("Arrived");

            // Arriving with a job hands the worker to the target and returns early, skipping the
            // home handling and wandering.
            if (target)
            {
                target.startWorking(this);
                setStateTrigger(trigerArived); //show worker stay on target zone
                return;
            }
            else if (isInHome())
            {
                setEffectByName("scary_particle", false);
                setVisible(!invisible_wait_state);
                // Carried income is credited only on reaching home, and then the bag is emptied.
                if (bag != null)
                {
                    CLevelController.Instance.AddResource(bag);
                }
                bag = null;
                isScary = false;
                nextDirection(transform.position - new Vector3(0, 1), false);
                // ArivedHome fires only when the animator is not already in InHome, so a repeated
                // arrival leaves no pending trigger.
                if (!getCurrentStateInfo().IsName("InHome"))
                {
                    setStateTrigger(trigerArivedHome);
                }
            }
            // Any arrival without a job, at home or at a waypoint, chains into the next random
            // waypoint while wandering is on.
            if (walking_wait_state)
            {
                speed = walk_speed;
                moveTo(CWaypoins.Instance.getRandomFreePoint());
            }
        }

        override protected void problemOnRoad(CUniversalObject problem)
        {
            // With a job, the controller releases it; only a worker without a job panics and
            // passes to the base handling.
            if (target)
            {
                CUnitController.Instance.removeWorkerTarget(target,false);
            }
            else
            {
                moveBackPanic();
                base.problemOnRoad(problem);
            }
            
        }

        public bool bagContainsKey(Sprite key)
        {
            return bag != null ? bag.ContainsKey(key) : false;
        }

        public void resetBag()
        {
            bag = null;
        }

        public int getBagProductCount(Sprite key)
        {
            int count = 0;
            // Expects bag to be set; a key that is not in the bag leaves count at 0.
            bag.TryGetValue(key, out count);
            return count;
        }

        public void goHome()
        {
            // Suppressed once setDanceState has run.
            if (isDance==false)
            { 
                base.goHome();
            }          
        }
    }
}
