/*
 * Base behaviour that caches this object's UIAnimator. Subclasses subscribe in AddEventHandlers,
 * called after base.Awake, and unsubscribe in RemoveEventHandlers, called after base.OnDestroy.
 */
using System.Collections; using Core.Utils;
using UI;
using UnityEngine;

public class SpillzBaseBehaviour : BaseBehaviour
{
	protected UIAnimator m_uiAnimator;
	protected override void Awake()
	{
		base.Awake();
		m_uiAnimator = GetComponent<UIAnimator>();
		AddEventHandlers();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		RemoveEventHandlers();
	}

    protected virtual void AddEventHandlers() {}
    protected virtual void RemoveEventHandlers() {}
	
}
