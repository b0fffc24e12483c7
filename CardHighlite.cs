/*
 * Switches up to four particle effects between a default tint and a highlighted tint. It also
 * scales one particle system and three legacy emitters by the parent transform's x scale. Colours
 * can change at any time and are recomputed from the single toggle flag, skipping unassigned
 * effects. Sizing depends on Start, which records the base sizes once; UpdateSize does nothing
 * before that.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardHighlite : MonoBehaviour {
	
	public ParticleSystem stars;
	public ParticleEmitter emiterLayer1;
	public ParticleEmitter emiterLayer2;
	public ParticleEmitter emiterLayer3;
	public ParticleRenderer rendererLayer1;
	public ParticleRenderer rendererLayer2;
	public ParticleRenderer rendererLayer3;
	/// <summary>
	/// Chooses which colour of each default/toggle pair UpdateColor applies; OnEnable clears it, so
	/// every re-enable starts untoggled.
	/// </summary>
	bool toggle = false;
	
	public Color defaultColorStars = Color.grey;
	public Color toggleColorStars = Color.red;
	public Color defaultColorLayer1 = Color.grey;
	public Color toggleColorLayer1 = Color.red;
	public Color defaultColorLayer2 = Color.grey;
	public Color toggleColorLayer2 = Color.red;
	public Color defaultColorLayer3 = Color.grey;
	public Color toggleColorLayer3 = Color.red;
	
	/// <summary>
	/// Base sizes are stored in the order stars, then min and max for each layer. UpdateSize reads
	/// fixed indexes 0 to 6, so an unassigned effect still fills its slots with zero placeholders.
	/// </summary>
	List<float> particleSizes = new List<float>();
	
	Transform target;
	ParticleSystem p;
	/// <summary>
	/// Set by Start; until then particleSizes is empty and UpdateSize returns at once, so early
	/// calls never index the list.
	/// </summary>
	bool started = false;
	
	void OnEnable()
	{
		toggle = false;
		UpdateColor();
	}
	
	public void Toggle()
	{
		toggle = !toggle;
		UpdateColor();
	}
	
	public void ToggleOn()
	{
		toggle = true;
		UpdateColor();
	}
	
	public void ToggleOff()
	{
		toggle = false;
		UpdateColor();
	}
	
	public void UpdateColor()
	{	
		if(stars!=null)
		{
			// Reading material on a renderer gives that renderer its own material instance, so the
			// tint changes only this effect.
			SetColor(stars.renderer.material, !toggle?defaultColorStars:toggleColorStars);
		}
		
		if(rendererLayer1!=null)
		{
			SetColor(rendererLayer1.material, !toggle?defaultColorLayer1:toggleColorLayer1);
		}
		
		if(rendererLayer2!=null)
		{
			SetColor(rendererLayer2.material, !toggle?defaultColorLayer2:toggleColorLayer2);
		}
		
		if(rendererLayer3!=null)
		{
			SetColor(rendererLayer3.material, !toggle?defaultColorLayer3:toggleColorLayer3);
		}
	}
	
	public void SetColor(Material material, Color color)
	{	
		material.SetColor("_TintColor", color);
	}
	
	float getCurrentSize(int index)
	{
		// Base size times the parent's local x scale; e.g. a base of 0.5 under a parent scaled 2
		// gives 1.0. Only x is read, so a non-uniform scale follows the x axis.
		return particleSizes[index] * target.localScale.x;
	}
	
	void Start()
	{
		started = true;
		Init();
		UpdateSize();
		// Advances each emitter by the given seconds so it begins with particles already emitted;
		// layer 2 gets 0.1 s, the others 1 s.
		if(emiterLayer1!=null)
			emiterLayer1.Simulate(1f);
		if(emiterLayer2!=null)
			emiterLayer2.Simulate(0.1f);
		if(emiterLayer3!=null)
			emiterLayer3.Simulate(1f);
	}
	
	void Init()
	{		
		target = transform.parent;
		
		if(stars!=null)
		{
			particleSizes.Add(stars.startSize);
		}
		else
		{
			particleSizes.Add(0f);
		}
		
		if(emiterLayer1!=null)
		{
			particleSizes.Add(emiterLayer1.minSize);
			particleSizes.Add(emiterLayer1.maxSize);
		}
		else
		{
			particleSizes.Add(0f);
			particleSizes.Add(0f);
		}
		
		if(emiterLayer2!=null)
		{
			particleSizes.Add(emiterLayer2.minSize);
			particleSizes.Add(emiterLayer2.maxSize);
		}
		else
		{
			particleSizes.Add(0f);
			particleSizes.Add(0f);
		}
		
		if(emiterLayer3!=null)
		{
			particleSizes.Add(emiterLayer3.minSize);
			particleSizes.Add(emiterLayer3.maxSize);
		}
		else
		{
			particleSizes.Add(0f);
			particleSizes.Add(0f);
		}
	}
		
	public void UpdateSize()
	{
		if(!started) return;
		
		if(stars!=null)
		{
			stars.startSize = getCurrentSize(0);
		}
		
		if(emiterLayer1!=null)
		{
			emiterLayer1.minSize = getCurrentSize(1);
		}
		
		if(emiterLayer1!=null)
		{
			emiterLayer1.maxSize = getCurrentSize(2);
		}
		
		if(emiterLayer2!=null)
		{
			emiterLayer2.minSize = getCurrentSize(3);
		}
		
		if(emiterLayer2!=null)
		{
			emiterLayer2.maxSize = getCurrentSize(4);
		}
		
		if(emiterLayer3!=null)
		{
			emiterLayer3.minSize = getCurrentSize(5);
		}
		
		if(emiterLayer3!=null)
		{
			emiterLayer3.maxSize = getCurrentSize(6);
		}


		// The min and max sizes set above apply to new particles, so the particles already alive
		// are rewritten as well.
		resetParticleEmiter(emiterLayer1);
		resetParticleEmiter(emiterLayer2);
		resetParticleEmiter(emiterLayer3);
	}

	void resetParticleEmiter(ParticleEmitter emitter)
	{
		if (emitter == null)
				return;

		Particle[] p = emitter.particles;
		for (int i = 0; i < p.Length; i++) {
			// Every live particle gets the new maximum, not a size inside the range.
			p[i].size = emitter.maxSize;
		}
		emitter.particles = p;
	}
	
}
