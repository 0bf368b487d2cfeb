/*
 * Effect settings read by ACOverride.addBasicAddon: attach child name, start delay and flip flag.
 * Each instance destroys its own GameObject ttl seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class ActionBasicAddon : MonoBehaviour {

    public enum CastOn {
        Character,
        Target
    };

    public CastOn castOn;
    public float ttl = 10;
    public string attachTo = string.Empty;
    public float startDelay;
    public bool flipIfCharFlipped;
    public bool inheritLayer;

    private ParticleSystem ps;

    void Start () {
        StartCoroutine(killAfterTTL());
        ps = GetComponent<ParticleSystem>();
    }

    public void startParticleSystem()
    {

    }


	
    IEnumerator killAfterTTL()
    {
        yield return new WaitForSeconds(ttl);
        Destroy(this.gameObject);
    }

}
