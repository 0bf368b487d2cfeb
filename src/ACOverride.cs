/*
 * Abstract base for per-prefab action hooks. Each virtual coroutine hook ends at once and each
 * bool hook returns true unless a subclass overrides it. setAC stores the ActionController that
 * HasTarget reads, so HasTarget returns false until setAC has run. addBasicAddon is a helper
 * coroutine for subclasses: after a delay it spawns an ActionBasicAddon at a target transform,
 * optionally parents it to a named child, and mirrors it for flipped characters. Subclasses set
 * overrideCompleted, which callers poll through isOverrideCompleted.
 */
using System.Collections;
using UnityEngine;


/**
 * Add this "override" script to a prefab to allow easily trigger custom action sequence in custom script.
 * This script return true for all implemented function. To customize the behavior, override the function
 * This Override class also provide some useful function, addBasicAddon() for simple 
 */

public abstract class ACOverride : MonoBehaviour {
    public delegate void doImmediateAction(int skillID, GameObject c, GameObject t);
    protected ActionController ac;

    protected bool overrideCompleted = false;

    public void setAC(ActionController ac)
    {
        this.ac = ac;
    }

    //NonSerialize these to prevent grand-parent issues.
    [System.NonSerialized]
    public GameObject character; //could easily be gotten through actionController
    [System.NonSerialized]
    public EffectProcessor processor;
    [System.NonSerialized]
    public EffectProcessor casterProcessor;

    /// <summary>
    /// Logs the object's name and finishes in the same step, so a caller waiting on it does not
    /// pause.
    /// </summary>
    public virtual IEnumerator startAction(int targetIndex)
    {
        Debug.Log(this.name + " is starting action");
        yield break;
    }

    public virtual IEnumerator preWalk()
    {
        yield break;
    }

    public virtual IEnumerator postWalk()
    {
        yield break;
    }

    public virtual IEnumerator preRotate(int targetIndex)
    {
        yield break;
    }

    public virtual IEnumerator postRotate(int targetIndex)
    {
        yield break;
    }

    public virtual IEnumerator postPreActionDelay(int targetIndex)
    {
        yield break;
    }

    public virtual IEnumerator actionDone(int targetIndex)
    {
        yield break;
    }

    public virtual IEnumerator onLastGetHit(int targetIndex)
    {
        yield break;
    }

    public virtual void getHitTriggered()
    {

    }

    public virtual bool canAttackerRotate()
    {
        return true;
    }

    public virtual bool canTargetRotate()
    {
        return true;
    }

    public virtual bool allowProcessEffect()
    {
        return true;
    }

    /// <summary>
    /// Checks membership in the controller's targetChars list.
    /// </summary>
    public bool HasTarget(GameObject target)
    {
        if (ac == null) { return false; }
        return ac.targetChars.Contains(target);
    }

    /// <summary>
    /// The attach point is resolved before the wait. Example: getHitDelay 0.3 plus addon.startDelay
    /// 0.2 gives a 0.5 second wait, then the spawn at targetPos's position and rotation.
    /// </summary>
    protected IEnumerator addBasicAddon(ActionBasicAddon addon, float getHitDelay, Transform targetPos)
    {
        Transform attachTo = null;
        // An empty attachTo means no parenting, so the addon stays at the world pose it was
        // spawned with.
        if (!addon.attachTo.Equals(string.Empty))
        {
            attachTo = findChildByName(addon.attachTo, targetPos);
        }

        float delay = getHitDelay + addon.startDelay;
        // Below the epsilon the coroutine does not yield at all, so a zero total delay spawns the
        // addon right away.
        if (delay > Core.Util.SUPER_LOW_PRECISION_EPSILON)
            yield return new WaitForSeconds(delay);

        ActionBasicAddon createdAddon = GameObject.Instantiate(addon, targetPos.position, targetPos.rotation);
        if (attachTo != null && createdAddon != null)
        {
            // Parenting and then zeroing the local position and rotation puts the addon exactly on
            // the named child and makes it follow that child.
            createdAddon.transform.parent = attachTo;
            createdAddon.gameObject.name = "actionAddon";
            createdAddon.transform.localPosition = Vector3.zero;
            createdAddon.transform.localEulerAngles = Vector3.zero;
        }
        // Mirroring turns the addon 180 degrees about its local y axis and negates its z scale.
        if (targetPos.GetComponent<BattleChar>().wasCharFlipped() && createdAddon.flipIfCharFlipped)
        {
            createdAddon.transform.localEulerAngles = new Vector3(createdAddon.transform.localEulerAngles.x, createdAddon.transform.localEulerAngles.y + 180, createdAddon.transform.localEulerAngles.z);
            createdAddon.transform.localScale = new Vector3(createdAddon.transform.localScale.x, createdAddon.transform.localScale.y, createdAddon.transform.localScale.z * -1);
        }
    }

    /// <summary>
    /// GetComponentsInChildren includes parent itself and, by default, only active objects, so the
    /// first active Transform with an exact name match wins; null when none matches.
    /// </summary>
    private Transform findChildByName(string name, Transform parent)
    {

        foreach (Transform r in parent.GetComponentsInChildren<Transform>())
        {
            if (r.name.Equals(name))
            {
                return r;
            }
        }
        return null;
    }

    public bool isOverrideCompleted()
    {
        return overrideCompleted;
    }
}
