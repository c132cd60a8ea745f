/*
 * Plays a skeleton's death sequence as a coroutine. It swaps the normal model for the death model,
 * waits a second, then fades the death body to transparent over two seconds. After three more
 * seconds it restores the normal model, hides the enemy and passes it to the enemy controller.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnemySkeleton : CEnemy
    {
        protected override IEnumerator destroyEnemy()
        {
            GameObject image = CommonIncludes.
                getChildGameObject(gameObject, "image");

            GameObject image_death = CommonIncludes.
                getChildGameObject(gameObject, "image_death");

            image.SetActive(false);
            image_death.SetActive(true);

            SkinnedMeshRenderer death_body = transform.
                Find("image_death").
                Find("body").
                GetComponent<SkinnedMeshRenderer>();

            // Alpha starts at 1, so the fade below always runs from fully opaque.
            death_body.material.color = new Color(1, 1, 1, 1);

            yield return new WaitForSeconds(1);

            // The callback writes each interpolated value as the body's alpha while this coroutine
            // keeps running.
            StartCoroutine(
                CommonIncludes.universalTimeLerp(1f, 0f, 2f,
                delegate (float v)
                {
                    death_body.material.color = new Color(1, 1, 1, v);
                }));

            // The three-second wait covers the two-second fade, which runs alongside this
            // coroutine.
            yield return new WaitForSeconds(3);

            StateMashine.SetTrigger(trigerStop);
            // The models are switched back before the enemy is hidden and handed to the
            // controller.
            image.SetActive(true);
            image_death.SetActive(false);
            setVisible(false);
            CEnemyController.Instance.destroyEnemy(this);
        }
    }
}
