/*
 * Opens a 3D book model in front of the player and pages through a set of textures on it while the
 * level is paused. Reading starts from Trigger, which Update calls when the player comes within
 * _triggerDistance of an active trigger and which other code may also call; ShowBook then spawns
 * the book and plays its opening animation. While _triggered is set and _shown is not, Update
 * turns pages through the TurnPage coroutine and closes the book with HideBook, which sets _shown
 * and starts the closing animation. Once that animation stops, Reset destroys the book and, unless
 * _onlyShowOnce is set, makes it ready to trigger again.
 */
using System;
using System.Collections;
using UnityEngine;

public class Show3DBook : MonoBehaviour
{
    private const float _backgroundRatio = 2f;
    private const float _transparency = 0.8f;

    [SerializeField]
    private Transform _bookPrefab;
    [SerializeField]
    private bool _triggeredByObject;
    [SerializeField]
    private Transform[] _triggers;
    [SerializeField]
    private float _triggerDistance;
    [SerializeField]
    private Texture[] _pages;
    [SerializeField]
    private AudioClip _pageForwardSound;
    [SerializeField]
    private AudioClip _pageBackwardSound;
    [SerializeField]
    private AudioClip _bookCloseSound;
    [SerializeField]
    private bool _completeBook;
    [SerializeField]
    private bool _onlyShowOnce = true;

    private Transform _parent;
    private Color _color;

    /// <summary>
    /// The two flags split the life cycle: neither set means waiting, _triggered alone means
    /// reading, and _shown set means closing or done.
    /// </summary>
    private bool _triggered;
    private bool _shown;

    private GameObject _player;

    private Transform _book;
    private LevelController _levelController;

    /// <summary>
    /// Index of the current page in _pages. Reset leaves it unchanged, so a book made ready again
    /// reopens at the page it was closed on.
    /// </summary>
    private int _pageIndex;
    private float _pageColor;
    private bool _turningPage;

    private bool _axisInUse;

    public bool Shown
    {
        get
        {
            return _shown;
        }
    }

    public bool Visible
    {
        get
        {
            // True from ShowBook until Reset destroys the book, which includes the time the
            // closing animation plays.
            return _book != null;
        }
    }

    public bool IsCompleteBook
    {
        get
        {
            return _completeBook;
        }

        set
        {
            _completeBook = value;
        }
    }

    public Transform Parent
    {
        get
        {
            return _parent;
        }

        set
        {
            _parent = value;
        }
    }

    void Start()
    {
        _color = Color.white;
        _color.a = _transparency;
        _levelController = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();
    }

    public void Trigger()
    {
        if (!_shown)
        {
            // Use the transform of the camera if the character becomes misalligned, which can happen sometimes
            if (_parent == null)
            {
                _parent = Camera.mainCamera.transform;
            }

            ShowBook();
            // Setting _triggered switches Update to the page-reading branch from the next frame. A
            // book with no pages shows nothing: it counts as shown at once and leaves the level as it was.
            _triggered = true;
            _shown = _pages.Length == 0;
            if (!_shown)
            {
                LevelController.Pause(true);
            }
        }
    }

    void Update()
    {
        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }

        if (_player != null && !_shown && !_triggered)
        {
            // Without a level controller, nearness counts at once. With one, it counts only after
            // the level has started and while the flyover camera is off.
            if (_levelController == null || !_levelController.FlyoverCamera.enabled && LevelController.Started)
            {
                if (!_triggered && (_triggeredByObject))
                {
                    foreach (var trigger in _triggers)
                    {
                        // Only active triggers count, and none while the character is starting,
                        // doing or stopping digging.
                        if (trigger.gameObject.activeSelf && Vector3.Distance(_player.transform.position, trigger.transform.position) <= _triggerDistance
                            && DiggyController.State != CharacterState.StartingDigging && DiggyController.State != CharacterState.Digging
                            && DiggyController.State != CharacterState.StoppingDigging)
                        {
                            Trigger();
                            break;
                        }
                    }
                }
            }
        }
        else if (!_shown && _triggered)
        {
            // Sets the pause again on every frame while the book is open, in case something else
            // has lifted it.
            if (!LevelController.IsPaused)
            {
                LevelController.Pause(true);
            }

            if (Input.GetButtonDown("Back"))
            {
                HideBook();
            }
            else if (Input.GetButtonDown("Action") || Input.GetButtonDown("Accept"))
            {
                // On the last page, Action closes the book once the opening animation has
                // finished, unless _completeBook is set; with it set, only Back closes the book.
                // For example, with 3 pages, index 2 is the last page because 3 <= 2 + 1.
                if (!_completeBook && _pages.Length <= _pageIndex + 1 && !_book.animation.isPlaying)
                {
                    HideBook();
                }
                else if (!_turningPage && _pages.Length > _pageIndex + 1)
                {
                    StartCoroutine(TurnPage(true));
                }
            }
            else if (Input.GetAxisRaw("Horizontal") < -0.5f && !_axisInUse)
            {
                _axisInUse = true;

                if (_pageIndex - 1 >= 0 && !_turningPage)
                {
                    StartCoroutine(TurnPage(false));
                }
            }
            else if (Input.GetAxisRaw("Horizontal") > 0.5f && !_axisInUse)
            {
                _axisInUse = true;

                if (_pages.Length > _pageIndex + 1 && !_turningPage)
                {
                    StartCoroutine(TurnPage(true));
                }
            }
            else if (Input.GetAxisRaw("Horizontal") > -0.5f && Input.GetAxisRaw("Horizontal") < 0.5f)
            {
                _axisInUse = false;
            }
        }
        else if (_shown && _book != null && !_book.animation.isPlaying)
        {
            // Runs after HideBook, once the closing animation has stopped.
            Reset();
        }
    }

    public void Reset()
    {
        if (_book != null)
        {
            Destroy(_book.gameObject);
        }

        if (!_onlyShowOnce)
        {
            _triggered = false;
            _shown = false;
        }
    }

    private IEnumerator TurnPage(bool forward)
    {
        _turningPage = true;
        // The decal alpha falls at 2 per second, taking about 0.5 seconds before the texture
        // swaps, and then rises again at the same rate.
        _pageColor = 1f;

        if (forward)
        {
            _parent.GetComponent<AudioSource>().PlayOneShot(_pageForwardSound);
        }
        else
        {
            _parent.GetComponent<AudioSource>().PlayOneShot(_pageBackwardSound);
        }

        while (_pageColor > 0)
        {
            _pageColor -= Time.deltaTime * 2;
            _book.FindChild("Pages").renderer.material.SetColor("_DecalColor", new Color(1f, 1f, 1f, _pageColor));
            yield return null;
        }

        // The index changes only after the fade-out, so Update's range checks use the page still
        // shown. _turningPage blocks another turn until the fade-in has finished.
        if (forward)
        {
            _pageIndex++;
        }
        else
        {
            _pageIndex--;
        }

        _book.FindChild("Pages").renderer.material.SetTexture("_DecalTex", _pages[_pageIndex]);

        while (_pageColor < 1)
        {
            _pageColor += Time.deltaTime * 2;
            _book.FindChild("Pages").renderer.material.SetColor("_DecalColor", new Color(1f, 1f, 1f, _pageColor));
            yield return null;
        }

        _turningPage = false;
    }

    private void ShowBook()
    {
        if (_pages.Length > 0)
        {
            LevelController.IsBookDisplayed = true;
            Input.ResetInputAxes();

            if (_player != null)
            {
                // Spawned at the player, or at the world origin if no player has been found, and
                // then parented to _parent.
                _book = (Transform)Instantiate(_bookPrefab, _player.transform.position, Quaternion.Euler(0f, 0f, 0f));
            }
            else
            {
                _book = (Transform)Instantiate(_bookPrefab, new Vector3(0f, 0f, 0f), Quaternion.Euler(0f, 0f, 0f));
            }

            _book.parent = _parent;
            _book.FindChild("Pages").renderer.material.SetTexture("_DecalTex", _pages[_pageIndex]);

            // BookTowardsCamera plays when the book opens, and Update waits for it to stop before
            // Action can close the last page.
            _book.animation.clip = _book.animation["BookTowardsCamera"].clip;
            _book.animation.Play();
        }
        else
        {
            Debug.LogError("No help pages set.");
        }
    }

    private void HideBook()
    {
        Input.ResetInputAxes();
        StartCoroutine(PlayCloseSound());
        // Setting _shown moves Update to its last branch, which calls Reset once the BookGoAway
        // animation ends.
        _shown = true;

        _book.animation.clip = _book.animation["BookGoAway"].clip;
        _book.animation.Play();

        LevelController.Pause(false);
        LevelController.IsBookDisplayed = false;
        LevelController.IsMenuDisplayed = false;
    }

    private IEnumerator PlayCloseSound()
    {
        // The close sound plays half a second after closing starts.
        yield return new WaitForSeconds(0.5f);
        _parent.GetComponent<AudioSource>().PlayOneShot(_bookCloseSound);
    }
}
