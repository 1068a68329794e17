/*
 * The level's flyover. Sits on the flyover camera and moves it through the nodes of a spline, the
 * children of SplineRoot in their order, over Duration seconds, passing through each node's position
 * and turning between their rotations. LevelController starts it from its Start; the bonus level
 * first adds two nodes and sets Duration (0 when locked, so the flyover ends at once).
 *
 * StartFlyover(delayIntroTillAfterFlyover, conversationThenFlyover):
 * - delayIntroTillAfterFlyover: the level's intro waits for the flyover, so at its end the
 *   flyover hands on to LevelController.StartIntro(), which switches to the main camera. When
 *   false, the level has started its intro itself and the camera just rests on the last node
 *   until LevelController.CloseGates switches cameras.
 * - conversationThenFlyover: the intro conversations play first, from the flyover camera at the
 *   first node, so the flyover starts paused; LevelController clears Pause when the last
 *   conversation ends. Levels that set it start their intro themselves (the first bool false).
 * Cancel() stops the flyover without handing on: the skip starts the game itself.
 */
using UnityEngine;

/// <summary>
/// Flies its camera along the nodes under SplineRoot, then hands on to the level's intro.
/// </summary>
public class SplineController : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// The parent of the spline's nodes; its children, in order, are the path.
    /// </summary>
    [SerializeField]
    private GameObject _splineRoot;

    /// <summary>
    /// Seconds from the first node to the last.
    /// </summary>
    [SerializeField]
    private float _duration = 10f;

    private Transform[] _nodes;
    private float _time;
    private bool _flying;
    private bool _pause;
    private bool _delayIntroTillAfterFlyover;
    #endregion

    #region Properties

    public GameObject SplineRoot
    {
        get { return _splineRoot; }
    }

    public float Duration
    {
        get { return _duration; }
        set { _duration = value; }
    }

    /// <summary>
    /// While true the flyover holds where it is.
    /// </summary>
    public bool Pause
    {
        get { return _pause; }
        set { _pause = value; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Puts the camera on the first node and starts the flyover.
    /// </summary>
    public void StartFlyover(bool delayIntroTillAfterFlyover, bool conversationThenFlyover)
    {
        _delayIntroTillAfterFlyover = delayIntroTillAfterFlyover;
        _pause = conversationThenFlyover;

        _nodes = new Transform[_splineRoot.transform.childCount];
        for (int i = 0; i < _nodes.Length; i++)
        {
            _nodes[i] = _splineRoot.transform.GetChild(i);
        }

        _time = 0f;
        _flying = true;
        MoveAlong(0f);
    }

    /// <summary>
    /// Stops the flyover where it is; nothing is handed on.
    /// </summary>
    public void Cancel()
    {
        _flying = false;
    }

    /// <summary>
    /// Places the camera at a point of the path, 0 the first node and 1 the last. The position
    /// follows a Catmull-Rom curve through the nodes, one equal share of the time per stretch.
    /// </summary>
    private void MoveAlong(float t)
    {
        if (_nodes.Length == 0)
            return;
        if (_nodes.Length == 1)
        {
            transform.position = _nodes[0].position;
            transform.rotation = _nodes[0].rotation;
            return;
        }

        float along = Mathf.Clamp01(t) * (_nodes.Length - 1);
        int i = Mathf.Min(Mathf.FloorToInt(along), _nodes.Length - 2);
        float u = along - i;

        Vector3 p0 = _nodes[Mathf.Max(i - 1, 0)].position;
        Vector3 p1 = _nodes[i].position;
        Vector3 p2 = _nodes[i + 1].position;
        Vector3 p3 = _nodes[Mathf.Min(i + 2, _nodes.Length - 1)].position;

        transform.position = 0.5f * (2f * p1 + (p2 - p0) * u
            + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
            + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
        transform.rotation = Quaternion.Slerp(_nodes[i].rotation, _nodes[i + 1].rotation, u);
    }
    #endregion

    #region Runtime Methods

    /// <summary>
    /// Moves along while flying and not paused; at the end rests on the last node and, when the
    /// intro waits for the flyover, starts it.
    /// </summary>
    private void Update()
    {
        if (!_flying || _pause)
            return;

        _time += Time.deltaTime;
        if (_time < _duration)
        {
            MoveAlong(_time / _duration);
            return;
        }

        MoveAlong(1f);
        _flying = false;
        if (_delayIntroTillAfterFlyover)
        {
            GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>().StartIntro();
        }
    }
    #endregion
}
