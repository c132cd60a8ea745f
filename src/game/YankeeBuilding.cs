/*
 * Runs a processing building on top of its CUniversalObject. While a worker is inside and the
 * stage is not 1, it hides that worker, sends any returning worker whose bag holds resource to
 * helper_object, and plays the work animations. addProductToQueue moves the bag count from the
 * helper's first worker into the products queue. workUpdate turns each queued amount into resource
 * after work_timer seconds, scaled by inc_ratio. buttonPress either sends a worker in through the
 * object's click handling or releases the current worker and halts processing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace game
{
    public class YankeeBuilding : MonoBehaviour
    {
        /// <summary>
        /// Seconds needed to process one queued amount.
        /// </summary>
        public float work_timer = 4f;
        public float inc_ratio = 1.5f;

        public Sprite resource;
        public CUniversalObject helper_object;

        public List<Animator> work_animations;

        public Image button_image;
        public Image button_marker;

        private bool animation_active = false;

        /// <summary>
        /// Progress on the current item; buttonPress does not reset it, so a stopped item resumes
        /// from its partial time.
        /// </summary>
        private float current_timer;

        /// <summary>
        /// Refreshed from the object's first worker on every Update.
        /// </summary>
        private CWorker worker;

        private CUniversalObject uni_object;

        private Queue<int> products;

        private Slider timing_slider;

        private bool coroutine_worked;

        void Start()
        {
            uni_object = gameObject.GetComponent<CUniversalObject>();
            if (!uni_object)
            {
                // Without a CUniversalObject only this component is removed, not the GameObject.
                Destroy(this);
                return;
            }

            products = new Queue<int>();

            timing_slider = CommonIncludes
                .getChildGameObject(gameObject, "queue_timing")
                .GetComponent<Slider>();
            timing_slider.gameObject.SetActive(false);
        }

        public void buttonPress()
        {
            if (worker == null)
            {
                // Does nothing while the object's V marker state is above zero; otherwise it
                // simulates a click and shows button_marker if that click raised the marker.
                if (uni_object.getVMarkerState() > 0)
                {
                    return;
                }

                uni_object.OnMouseUp();

                if (uni_object.getVMarkerState() > 0)
                {
                    button_marker.enabled = true;
                }
            }
            else
            {
                worker.setVisible(true);
                uni_object.finishWorking(worker);
                worker = null;

                // Stopping all coroutines aborts workUpdate, so coroutine_worked has to be cleared
                // here.
                StopAllCoroutines();
                coroutine_worked = false;

                animation_active = false;

                foreach (Animator el in work_animations)
                {
                    el.Play("stop");
                }

                button_image.color = CommonIncludes.ConvertColor(160, 160, 160, 255);
            }
        }

        void Update()
        {
            worker = uni_object.getFirstWorker();
            if (worker)
            {
                // At stage 1 the building stays idle even with a worker inside.
                if (uni_object.config.current_stage == 1)
                {
                    return;
                }

                if (worker.isVisible())
                {
                    worker.setVisible(false);
                }

                //find another workers with bag and send helper
                foreach (CWorker el in CUnitController.Instance.getWorkers())
                {
                    // Only workers in GoBackWithBag whose bag holds resource and whose target is
                    // not already helper_object are redirected, so each one is sent once.
                    if (
                        el.getCurrentStateInfo().IsName("GoBackWithBag")
                        && el.is_bag
                        && el.bagContainsKey(resource)
                        && el.getTarget() != helper_object)
                    {
                        el.addTarget(helper_object, CWaypoins.Instance.getPoint(helper_object.getPlacePos()).position);
                    }
                }

                // coroutine_worked keeps a second workUpdate from starting while one is running.
                if (products.Count > 0 && !coroutine_worked)
                {
                    StartCoroutine(workUpdate());
                }

                // animation_active makes the marker, colour and "active" animations apply once per
                // worker; buttonPress clears it.
                if (!animation_active)
                {
                    button_marker.enabled = false;
                    button_image.color = CommonIncludes.ConvertColor(255, 255, 255, 255);
                    animation_active = true;
                    foreach (Animator el in work_animations)
                    {
                        el.Play("active");
                    }
                }
            }
        }

        public void addProductToQueue()
        {
            CWorker worker = helper_object.getFirstWorker();
            if (worker)
            {
                int product = worker.getBagProductCount(resource);
                // A bag without resource adds nothing to the queue, but the bag is emptied either
                // way.
                if (product > 0)
                {
                    products.Enqueue(product);
                }
                worker.resetBag();
            }
        }

        IEnumerator workUpdate()
        {
            coroutine_worked = true;
            timing_slider.gameObject.SetActive(true);
            while (products.Count > 0)
            {
                while (current_timer < work_timer)
                {
                    
                    current_timer += Time.deltaTime;
                    // Lerp from 0 to 1 gives the clamped fraction; for example, 2 seconds of 4
                    // gives 0.5.
                    timing_slider.value = Mathf.Lerp(0f, 1f, current_timer / work_timer);
                    yield return new WaitForEndOfFrame();
                }

                float prod = products.Dequeue();
                current_timer = 0;
                ResourceList income_res = new ResourceList();
                // The amount is truncated after scaling; for example, 5 units at ratio 1.5 give 7.
                income_res.Add(resource, (int)(prod * inc_ratio));
                CLevelController.Instance.AddResource(income_res);
                CLevelController.Instance.showIncomeText(resource, (int) (prod * inc_ratio) , transform.position, true);
            }
            timing_slider.gameObject.SetActive(false);
            coroutine_worked = false;
        }
    }
}
