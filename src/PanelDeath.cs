/*
 * On enable, fades the container in and runs a timed chain of width tweens on the centre widget:
 * 1825 shrinks to 256 with ease-in over 0.5 s, then 300, then 356, then 4.
 */
using UnityEngine;
using System.Collections;

public class PanelDeath : _PanelBase {
	
	private const int WIDTH_START = 1825;
	private const int WIDTH_END_1 = 256;
	private const int WIDTH_END_2 = 300;
	
	public UIWidget widgetContainer;
	public UIWidget widgetCenter;
	
	public override void PrepareEnablePanel(bool instant) {
		// Started by name, so StopCoroutine("DelayedEnable") can halt the sequence partway.
		StartCoroutine("DelayedEnable");
	}
	
	private IEnumerator DelayedEnable() {
		widgetContainer.alpha = 0f;
		widgetCenter.width = WIDTH_START;
		//CIRCLE TWEEN
		TweenAlpha.Begin(widgetContainer.gameObject, 0.1f, 1f);
		TweenWidth tweenWidth = TweenWidth.Begin(widgetCenter, 0.5f, WIDTH_END_1);
		tweenWidth.method = UITweener.Method.EaseIn;
		// Each wait matches the length of the tween before it, except the 1 s hold after the 0.2 s
		// tween to 300.
		yield return new WaitForSeconds(0.5f);
		tweenWidth = TweenWidth.Begin(widgetCenter, 0.2f, WIDTH_END_2);
		yield return new WaitForSeconds(1f);
		tweenWidth = TweenWidth.Begin(widgetCenter, 0.1f, 356);
		yield return new WaitForSeconds(0.1f);
		tweenWidth = TweenWidth.Begin(widgetCenter, 0.3f, 4);
	}
	
	public override void PrepareDisablePanel(bool instant) {
	}
	
	private IEnumerator DelayedDisable() {
		yield return new WaitForSeconds(0.25f);
		TweenAlpha.Begin(widgetContainer.gameObject, 1f, 0f);
	}
}
