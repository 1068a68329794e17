/*
 * Runs a scripted dialogue between the player and a second character. Go is called directly, or
 * after _delayStart seconds when starting automatically; it enables the conversation camera and
 * either plays an intro animation on the other character or starts the NextLine chain. That chain
 * steps through _dialogue, and OnGUI draws each line's text while _show is set. Once the last line
 * ends, Update walks the other character to its move target, then destroys it or plays a final
 * animation. ConversationComplete fires when the dialogue ends, or later from Update when waiting
 * for the final animation; Skip stops all of this without firing it.
 */
using UnityEngine;
using System.Collections;

public class ConversationController : MonoBehaviour {
	
	public delegate void EventHandler();
	
	/// <summary>
	/// Raised at most once per conversation, but never by Skip.
	/// </summary>
	public event EventHandler ConversationComplete;
	
	[SerializeField] private Camera _camera;
	[SerializeField] private AudioSource _audioSource;
	[SerializeField] private Transform _diggyTextTarget;
	[SerializeField] private Transform _otherTextTarget;
	[SerializeField] private Transform _other;
	[SerializeField] private Transform _otherMoveTarget;
	[SerializeField] private Font _font;
	[SerializeField] private bool _startAutomatically = false;
	[SerializeField] private float _delayStart = 0;
	[SerializeField] private float _moveDelay = 0;
	[SerializeField] private bool _diggyTextAlightRight = true;
	[SerializeField] private bool _otherTextAlightLeft = true;
	[SerializeField] private Color _otherTextColor = new Color(0.6f, 0.6f, 0.6f);
	[SerializeField] private int _fontSize = 23;
	[SerializeField] private AnimationClip _initialAnimation;
	[SerializeField] private AnimationClip _finalAnimation;
	[SerializeField] private bool _waitForFinalAnimation = false;
	[SerializeField] private bool _moveAfterwards = true;
	[SerializeField] private float _moveSpeed = 2.0f;	
	[SerializeField] private WrapMode _wrapMode = WrapMode.Once;
	[SerializeField] private bool _destroyOnFinish = true;
	[SerializeField] private AudioClip _finalAnimationSound;
	[SerializeField] private AudioSource _triggerAudioSource;
	[SerializeField] private ConversationLine[] _dialogue;
	
	/// <summary>
	/// Index of the line being played. NextLine advances it only after that line has finished, and
	/// it reaches _dialogue.Length after the last line, by which time _show is already false.
	/// </summary>
	private int _scriptIndex = 0;
	private GameObject _player;
	/// <summary>
	/// Gates OnGUI drawing. NextLine clears it during each line's Delay, so no text shows between
	/// lines.
	/// </summary>
	private bool _show;
	private GUIStyle _diggyTextStyle;
	private GUIStyle _otherTextStyle;
	
	private bool _conversationStarted;
	private bool _conversationComplete;
	/// <summary>
	/// Makes sure the DelayMove coroutine is started only once.
	/// </summary>
	private bool _moveDelayed;
	private bool _finalAnimationStarted;
	
	private CharacterController _otherCharacterController;
	
	public Transform Other {
		get { return _other; }
	}
	
	public bool DestroyOnFinish {
		get { return _destroyOnFinish; }
	}
	
	/// <summary>
	/// The two styles differ only in text colour: white for Diggy lines and _otherTextColor for the
	/// other speaker.
	/// </summary>
	void Start () {
		_diggyTextStyle = new GUIStyle();
		_diggyTextStyle.font = _font;
		_diggyTextStyle.normal.textColor = Color.white;
		_diggyTextStyle.fontSize = _fontSize;
		_diggyTextStyle.clipping = TextClipping.Overflow;
		_diggyTextStyle.wordWrap = true;
		_diggyTextStyle.alignment = TextAnchor.MiddleCenter;
		_otherTextStyle = new GUIStyle();
		_otherTextStyle.font = _font;
		_otherTextStyle.normal.textColor = _otherTextColor;
		_otherTextStyle.fontSize = _fontSize;
		_otherTextStyle.clipping = TextClipping.Overflow;
		_otherTextStyle.wordWrap = true;
		_otherTextStyle.alignment = TextAnchor.MiddleCenter;
		if (_other != null) {
			_otherCharacterController = _other.GetComponent<CharacterController>();
		}
		if (_startAutomatically) {
			StartCoroutine(StartAutomatically(_delayStart));				
		}	
	}
	
	private IEnumerator StartAutomatically(float seconds) {
		yield return new WaitForSeconds( seconds );
		Go();
	}

	void Update () {
		// Searched for by tag every frame until found; OnGUI needs it when there is no
		// _diggyTextTarget.
		if (_player == null) {
			_player = GameObject.FindGameObjectWithTag("Player");
		}
		if (_other != null) {
			if (_conversationComplete && _moveAfterwards) {
				// With a move delay, the first completed frame clears _moveAfterwards, so nothing
				// walks until DelayMove sets it again.
				if (_moveDelay > 0 && !_moveDelayed) {
					_moveAfterwards = false;
					StartCoroutine(DelayMove(_moveDelay));
					_moveDelayed = true;
					
				} else {
					// Turns in place at up to 200 degrees per second until facing within 0.5
					// degrees of the target, then walks while steering at 100 degrees per second.
					// At 60 fps, each in-place frame turns at most about 3.3 degrees.
					if (Vector3.Angle(_other.forward, _otherMoveTarget.position - _other.position) > 0.5 || Vector3.Angle(_other.forward, _otherMoveTarget.position - _other.position) < -0.5) {
						_other.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_other.forward, _otherMoveTarget.position - _other.position, 200 * Mathf.Deg2Rad * Time.deltaTime, 1.0f));
					} else {
						if (!_other.animation.IsPlaying("Walking")) {
							_other.animation["Walking"].speed = 0.6f;
							_other.animation.CrossFade("Walking");
						}
						_other.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_other.forward, _otherMoveTarget.position - _other.position, 100 * Mathf.Deg2Rad * Time.deltaTime, 1.0f));
						// SimpleMove takes a speed in units per second and applies gravity, so
						// _moveSpeed 2 covers two units each second.
						_otherCharacterController.SimpleMove(_other.forward * _moveSpeed);
					}
				}
			}
		}
		// With an intro animation, Go only starts it. The dialogue begins on the first frame that
		// animation is no longer playing, and _conversationStarted prevents a second start.
		if (_initialAnimation != null) {
			if (_show && !_conversationStarted) {
				if (!_other.animation.IsPlaying(_initialAnimation.name)) {
					StartCoroutine(NextLine ());
					_conversationStarted = true;
				}
			}
		}
		
		if (_player != null && _other != null) {
			// Arrival means being within one unit of the target. Every branch clears
			// _moveAfterwards, which stops both the walking above and this block from running
			// again.
			if (_conversationComplete && _moveAfterwards && Vector3.Distance(_other.position, _otherMoveTarget.position) < 1) {
				if (_finalAnimation == null && _destroyOnFinish){
					Destroy (_other.gameObject);
				} else if (_finalAnimation != null && !_other.animation.IsPlaying(_finalAnimation.name)) {
                    _other.animation[_finalAnimation.name].wrapMode = _wrapMode;
                    _other.animation.Play(_finalAnimation.name);
					_finalAnimationStarted = true;
					if (_finalAnimationSound != null) {
						_audioSource.PlayOneShot(_finalAnimationSound);
					}
					if (_triggerAudioSource != null) {
						// The trigger audio source starts three seconds after the final animation
						// begins.
						StartCoroutine( TriggerAudioSource( 3.0f ) );
					}
					_moveAfterwards = false;
				} else {
					_moveAfterwards = false;
				}
			}
		}
		
		// Only used when _waitForFinalAnimation is set; NextLine has already skipped the camera
		// and event, so they are handled here once the final animation, played on arrival, has
		// stopped (at once when _other does not walk off at all).
		if (_conversationStarted && _conversationComplete && _finalAnimation != null && _other != null) {
			if (_waitForFinalAnimation && (_finalAnimationStarted || !_moveAfterwards && !_moveDelayed) && !_other.animation.IsPlaying(_finalAnimation.name)) {
				if (_destroyOnFinish && _other != null) {
					Destroy(_other.gameObject);
				}
				if (_camera != null) {
					// Cameras tagged MainCamera or FlyoverCamera stay enabled; only another camera
					// is switched off.
					if (_camera.transform.tag != "MainCamera" && _camera.transform.tag != "FlyoverCamera") {
						_camera.enabled = false;
					}
				}
				if (ConversationComplete != null) {
					ConversationComplete();
				}
				// Clearing the flag makes this completion block run only once.
				_waitForFinalAnimation = false;
			}
		}
	}
	
	private IEnumerator DelayMove(float seconds) {
		yield return new WaitForSeconds( seconds );
		_moveAfterwards = true;
	}
	
	private IEnumerator TriggerAudioSource(float delay) {
		yield return new WaitForSeconds ( delay );
		_triggerAudioSource.Play();
	}
	
	/// <summary>
	/// With an intro animation, Update starts the dialogue when it ends; otherwise the first line
	/// starts at once.
	/// </summary>
	public void Go() {
		_show = true;
		if (_camera != null) {
			_camera.enabled = true;
		}
		if (_initialAnimation != null) {
            _other.animation[_initialAnimation.name].wrapMode = WrapMode.Once;
            _other.animation.Play(_initialAnimation.name);
		} else {
			StartCoroutine( NextLine () );
			_conversationStarted = true;
		}
	}
	
	IEnumerator Wait (float seconds) {
		yield return new WaitForSeconds( seconds );
	}
	
	/// <summary>
	/// Stopping every coroutine halts the line chain and any delayed move or sound. If the dialogue
	/// had not finished, _conversationComplete stays false, so Update does not walk the character
	/// afterwards. A kept character is placed one unit along negative x from its target, and its
	/// final animation starts from the clip's end.
	/// </summary>
	public void Skip () {
		_show = false;
		if (_audioSource != null) _audioSource.Stop ();
		if (_audioSource != null) _audioSource.pan = 0.0f;
		if (_camera != null) {
			if (_camera.transform.tag != "MainCamera" && _camera.transform.tag != "FlyoverCamera") {
				_camera.enabled = false;
			}
		}
		StopAllCoroutines();
		
		if (_other != null) {
			if (_destroyOnFinish) {
				Destroy(_other.gameObject);
			} else {
				if (_otherMoveTarget != null) {
					_other.position = _otherMoveTarget.position  + new Vector3(-1, 0, 0);
					_other.localRotation = _otherMoveTarget.localRotation;
				}
				if (_finalAnimation != null) {
	                _other.animation[_finalAnimation.name].wrapMode = _wrapMode;
	                _other.animation[_finalAnimation.name].time = _other.animation[_finalAnimation.name].length;
	                _other.animation.Play(_finalAnimation.name);
					if (_triggerAudioSource != null) {
						StartCoroutine( TriggerAudioSource( 0.0f ) );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each call plays one line, then starts a new coroutine for the next line, so only one line
	/// runs at a time.
	/// </summary>
	private IEnumerator NextLine() {
		_show = false;
		yield return new WaitForSeconds( _dialogue[_scriptIndex].Delay );
		_show = true;
		if (_audioSource != null && _dialogue[_scriptIndex].Audio != null) {
			_audioSource.clip = _dialogue[_scriptIndex].Audio;
			// Diggy lines pan to the left and the other speaker's lines pan to the right.
			_audioSource.pan = _dialogue[_scriptIndex].IsDiggy ? -0.6f : 0.6f;
			_audioSource.Play();
			while(_audioSource.isPlaying) {
				yield return null;
			}
		} else {
			// Without audio, a line lasts 0.35 seconds per word plus one extra word. For example,
			// "Hello there friend" splits into 3 pieces, giving 4 × 0.35 = 1.4 seconds.
			int words = _dialogue[_scriptIndex].Text.Split(' ').Length + 1;
			float length = words * 0.35f;
			yield return new WaitForSeconds(length);
		}
		_scriptIndex++;
		if (_scriptIndex < _dialogue.Length) {
			StartCoroutine(NextLine());
		} else {
			_show = false;
			_conversationComplete = true;
			if (_audioSource != null) _audioSource.pan = 0.0f;
			// When waiting for the final animation, the camera and the event are left to Update.
			if (!_waitForFinalAnimation) {
				if (_camera != null) {
					if (_camera.transform.tag != "MainCamera" && _camera.transform.tag != "FlyoverCamera") {
						_camera.enabled = false;
					}	
				}
				if (ConversationComplete != null) {
					ConversationComplete();
				}
			}
		}
	}
	
	/// <summary>
	/// Projects an anchor point through _camera and lays the text out in a 230-pixel column from
	/// the top of the screen down to the anchor's y. The leading FlexibleSpace pushes the box to
	/// the bottom of that column.
	/// </summary>
	private void OnGUI() {
		if (_show && _conversationStarted && !string.IsNullOrEmpty(_dialogue[_scriptIndex].Text)) {
			Vector3 textPos;
			if (_dialogue[_scriptIndex].IsDiggy) {
				if (_diggyTextTarget != null) {
					textPos = _camera.WorldToScreenPoint(_diggyTextTarget.position);
				} else {
					// With no target set, the anchor is a fixed offset from the player's position.
					textPos = _camera.WorldToScreenPoint(_player.transform.position + new Vector3(1,-5,0.6f));
				}
				if (_diggyTextAlightRight) {
					// Right-aligned text ends at the anchor, so the column starts 230 pixels to
					// its left; the height expression reduces to textPos.y.
					GUILayout.BeginArea(new Rect(textPos.x - 230, 0, 230, Screen.height - ((Screen.height) - textPos.y)));
				} else {
					GUILayout.BeginArea(new Rect(textPos.x, 0, 230, textPos.y));
				}
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				if (_diggyTextAlightRight) {
					GUILayout.FlexibleSpace();
				}
				GUILayout.BeginHorizontal("box");
				GUILayout.Label (_dialogue[_scriptIndex].Text, _diggyTextStyle);
				GUILayout.EndHorizontal();
				if (!_diggyTextAlightRight) {
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
			} else {
				if (_otherTextTarget != null) {
					textPos = _camera.WorldToScreenPoint(_otherTextTarget.position);
				} else {
					textPos = _camera.WorldToScreenPoint(_other.transform.position + new Vector3(0,-3.5f,-1));
				}
				// For the other speaker, left alignment starts the column at the anchor and pads
				// to the right.
				if (_otherTextAlightLeft) {
					GUILayout.BeginArea(new Rect(textPos.x, 0, 230, textPos.y));
				} else {
					GUILayout.BeginArea(new Rect(textPos.x - 230, 0, 230, Screen.height - ((Screen.height) - textPos.y)));
				}
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				if (!_otherTextAlightLeft) {
					GUILayout.FlexibleSpace();
				}
				GUILayout.BeginHorizontal("box");
				GUILayout.Label (_dialogue[_scriptIndex].Text, _otherTextStyle);
				GUILayout.EndHorizontal();
				if (_otherTextAlightLeft) {
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
			}
		}
	}
}
