/*
 * Scales a particle system's start size by the x scale of a target transform. The target defaults
 * to the parent because useParentTarget is true.
 */
using UnityEngine;

public class ScalableParticleSystem : MonoBehaviour {
	
	float startSize;
	float currentSize;
	float lastSize;
	public Transform target;
	ParticleSystem p;
	bool started = false;

	bool useParentTarget = true;
	
	void Init()
	{
		if(target==null)
			target = !useParentTarget ? transform : transform.parent;
		
		p = GetComponent<ParticleSystem>();
		
		if(p==null)
		{
			p = GetComponentInChildren<ParticleSystem>();
		}
		
		if(p!=null)
		{
			startSize = p.startSize;	
		}
	}
	
	void Start()
	{
		started = true;
		Init();
		UpdateSize();
	}
		
	public void UpdateSize()
	{
        if (!started)
        {
            return;
        }

		currentSize = startSize * target.localScale.x;
		 
		// Skips the write when the size is unchanged; e.g. a start size of 0.2 at scale 3 gives
		// 0.6, written once.
		if(lastSize == currentSize)
		{
			return;
		}
		
		lastSize = currentSize;

		if (p != null)
		{
			p.startSize = currentSize;
		}
	}
	
}
