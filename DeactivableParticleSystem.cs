/*
 * Turns a particle effect on or off through emission, alpha and size, then deactivates its
 * GameObject after deactivateDelay seconds. OnEnable runs before Start, so the first Reset is
 * skipped until Start has recorded the base size. Later enables reset straight away.
 */
using UnityEngine;

public class DeactivableParticleSystem : MonoBehaviour {
	
	float startSize;
	bool started = false;
	
	public bool autoDeactivateAfterActivation = true;
	public bool deactivateOwner = true;		
	public float deactivateDelay = 1.5f;	
	
	public void Reset()
	{
		if(!started) return;
		
		CancelInvoke("DeactivateOwner");
		
		EnableEmission(true);		
		if(autoDeactivateAfterActivation)
		{
			// Forces deactivation on, so each activation schedules its own hide after the delay.
			deactivateOwner = true;
			deactivateOwnerTrigger();
		}
	}
	
	public void Deactivate()
	{
		EnableEmission(false);
		deactivateOwnerTrigger();
	}
	
	public void Activate()
	{
		NGUITools.SetActive(gameObject,true);
	}
	
	void Init()
	{	
		ParticleSystem p = GetComponent<ParticleSystem>();
		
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
		Reset();
	}
	
	void OnEnable()
	{
		Reset();
	}

	void deactivateOwnerTrigger()
	{
		// Only one deactivation can be pending; a new call restarts the delay.
		CancelInvoke("DeactivateOwner");
		if(deactivateOwner)
		{
			if(deactivateDelay>0)
			{
				Invoke("DeactivateOwner", deactivateDelay);
			}
			else
			{
				DeactivateOwner();
			}
		}	
	}
	
	Color SetAlpha(Color c,float alpha)
	{
		c.a = alpha;
		return c;
	}
	
	void EnableEmission(bool enabled)
	{
		ParticleSystem s = GetComponent<ParticleSystem>();
		float a = !enabled?0:1f;
		
		if(s!=null)
		{	
			if(enabled)
				s.Clear();
			
			s.enableEmission = enabled;
			s.startColor = SetAlpha(s.startColor, a);
			// Size drops to zero when disabled and returns to the size captured in Init when
			// enabled.
			s.startSize = !enabled?0:startSize;
		}
		
		
		
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		
		foreach (ParticleSystem system in systems)
		{	
			if(enabled)
				system.Clear();

			system.startColor = SetAlpha(system.startColor, a);
			system.enableEmission = enabled;
		}
	}
	
	void DeactivateOwner()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
