/*
 * Declares a contract that implementing types must fulfil with two parameterless calls, one
 * switching on and one switching off.
 */
using UnityEngine;

public interface ISelector
{
	void Enable ();
	void Disable ();
}
