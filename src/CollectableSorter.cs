/*
 * Orders collectables by Name, ignoring letter case and using the current culture's string
 * comparison.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CollectableSorter : IComparer<Collectable>
{
  public int Compare(Collectable x, Collectable y)
  {
	CaseInsensitiveComparer ci = new CaseInsensitiveComparer();
    return ci.Compare(x.Name, y.Name);
  }
 
}
