using UnityEngine;

public class ShovelSwapper : MonoBehaviour 
{
    [SerializeField]
    private SkinnedMeshRenderer _shovel;
    [SerializeField]
    private Material _shovelNormal, _shovelGold;
	
    // Use this for initialization
	void Start ()
    {
        // The material is chosen once when the scene starts, so a shovel collected later shows
        // only after a reload.
        if (GameController.CollectedGoldenShovel)
        {
            _shovel.material = _shovelGold;
        }
        else
        {
            _shovel.material = _shovelNormal;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
}
