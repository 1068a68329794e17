/*
 * A Switch that drives several MultiSwitchTarget gates, each of which records this switch's _id
 * and on state. Toggle lazily gathers the target components and animations from the base class's
 * target objects. It disables the switch if any target is already open, then runs the base Toggle.
 * Triggered forwards the state to every target.
 */
using UnityEngine;

public class MultiSwitch : Switch
{
    /// <summary>
    /// Index into each target's state array; it must be below the length of that target's required
    /// states.
    /// </summary>
    [SerializeField] private int _id;

    private MultiSwitchTarget[] _multiTargets;
    
    protected override void Triggered()
    {
        foreach (MultiSwitchTarget target in _multiTargets)
        {
            target.Toggle(_id, _on);
        }
    }

    public override void Toggle()
    {
        if (_multiTargets == null || _targetAnimations == null)
        {
            GetTargetsAndAnimations();
        }

        if (IsEnabled)
        {
            bool cancel = false;

            foreach (MultiSwitchTarget target in _multiTargets)
            {
                if (target.IsOpen)
                {
                    cancel = true;
                    break;
                }
            }

            if (cancel && IsEnabled)
            {
                IsEnabled = false;
            }
        }

        base.Toggle();
    }

    private void GetTargetsAndAnimations()
    {
        if (_targetObjects.Length > 0)
        {
            _multiTargets = new MultiSwitchTarget[_targetObjects.Length];
            _targetAnimations = new Animation[_targetObjects.Length];

            for (int i = 0; i < _targetObjects.Length; i++)
            {
                _multiTargets[i] = _targetObjects[i].GetComponent<MultiSwitchTarget>();
                _targetAnimations[i] = _targetObjects[i].GetComponent<Animation>();
            }
        }
    }
}
