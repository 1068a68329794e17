/*
 * Keeps every enemy found by the "Enemy" tag in one list, hides them all at load, and then shows
 * or hides the whole set together. Showing and hiding fade renderer alpha in coroutines that run
 * on this controller. Ghosts spawned during play join the same list at a random walkable point
 * chosen from the player's position, and they fade in. Each frame, when a noises component is
 * assigned, it counts enemies that are chasing and were spotted in the last two seconds, and it
 * feeds that count to the noises. Enemy scripts read the visibility and sighting state here, and
 * the innocent call is broadcast through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using System;

public class EnemyController : MonoBehaviour {
  [SerializeField] private GhostNoises _ghostNoises;
  [SerializeField] private AudioClip _ghostSpawnedSound;
  [SerializeField] private int _minSpawnDistance;
  private List<GameObject> _enemies;
  private bool _enemiesAwake;
  private NNConstraint _walkableContraint;
  private Vector3 _lastSightedPosition;
  private BossController _bossController;

  public Vector3 LastSightedPosition {
    get { return _lastSightedPosition; }
    set { _lastSightedPosition = value; }
  }

  public bool EnemiesAwake{
    get { return _enemiesAwake; }
  }

  /// <summary>
  /// True as soon as one listed object with an Enemy component reports line of sight. Objects
  /// without one are skipped, and an empty list gives false.
  /// </summary>
  public bool IsPlayerVisible {
    get {
      foreach(GameObject item in _enemies) {
        Enemy enemy = item.GetComponent<Enemy>();
        if (enemy == null) {
          continue;
        }

        if (enemy.IsInLineOfSight) {
          return true;
        }
      }

      return false;
    }
  }

  /// <summary>
  /// Looked up by tag on first read and cached. If no tagged object exists, the getter returns null
  /// and searches again on the next read.
  /// </summary>
  public BossController BossController {
    get {
      if (_bossController == null) {
        GameObject bossController = GameObject.FindGameObjectWithTag("BossController");

        if (bossController != null) {
          _bossController = bossController.GetComponent<BossController>();
        }
      }

      return _bossController;
    }
  }

  void Start() {
    _walkableContraint = new NNConstraint();
    _walkableContraint.constrainWalkability = true;
    _walkableContraint.walkable = true;
  }

  /// <summary>
  /// Each tagged enemy and all of its descendants are deactivated, so nothing shows until
  /// WakeUpAllEnemies.
  /// </summary>
  void Awake() {
    _enemies = new List<GameObject>();

    GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

    foreach (GameObject enemy in enemies) {
      _enemies.Add(enemy);
      enemy.SetActive(false);

      ChangeChildrenState(enemy.transform, false, false);
    }
  }

  /// <summary>
  /// Walks every descendant depth-first. With fade on, children that have a renderer and no
  /// "Shadow" in their name go through the fade coroutines. Shadows and non-rendering children
  /// switch at once.
  /// </summary>
  private void ChangeChildrenState(Transform item, bool active, bool fade)
  {
    for(int i=0;i<item.childCount;i++) {
      Transform currentChild = item.GetChild(i);

      if (active) {
        if (fade && currentChild.renderer != null && !currentChild.name.Contains("Shadow")) {
          // Alpha is zeroed before activation, so the fade-in starts from invisible rather than
          // flashing at full colour.
          currentChild.renderer.material.color = new Color(currentChild.renderer.material.color.r, currentChild.renderer.material.color.g, currentChild.renderer.material.color.b, 0f);
          currentChild.gameObject.SetActive(true);
          StartCoroutine(FadeGhostIn(currentChild));
        } else {
          currentChild.gameObject.SetActive(true);
        }
      } else {
        if (fade && currentChild.renderer != null && !currentChild.name.Contains("Shadow")) {
          // The child stays active here; FadeGhostOut deactivates it only once alpha reaches zero.
          StartCoroutine (FadeGhostOut(currentChild));
        } else {
          currentChild.gameObject.SetActive(false);
        }
      }
      ChangeChildrenState(currentChild, active, fade);
    }
  }

  void Update() {
    if (_ghostNoises != null) {
      CheckChasing();
    }
  }

  /// <summary>
  /// The Enemy may sit on a child of the instantiated prefab, and that child is what gets tracked
  /// and faded.
  /// </summary>
  public void SpawnGhost(Transform ghost, Transform player)
  {
    Vector3 randomPoint = LevelController.GetRandomWalkablePoint(player.position, _minSpawnDistance);
    
    Transform spawnedItem = (Transform)Instantiate(ghost, randomPoint, Quaternion.Euler(0f, 0f, 0f));
    Enemy enemy = spawnedItem.GetComponentInChildren<Enemy>();    
    _enemies.Add(enemy.gameObject);

    // Hiding first puts every child in a known inactive state, so the fade-in pass starts each
    // renderer from alpha zero.
    ChangeChildrenState(enemy.transform, false, false);
    ChangeChildrenState(enemy.transform, true, true);
    LevelController.ApplyEffectsVolume(enemy.transform);

    if (_enemiesAwake) {
      Camera.mainCamera.GetComponent<Notification>().ShowNotifcation("Another ghost has risen", 2f, _ghostSpawnedSound);
    }
  }

  public void CheckChasing() {
    int chasingCount = 0;

    foreach (GameObject item in _enemies) {        
      if (item != null) {
        Enemy enemy = item.GetComponent<Enemy>();
        
        // Counts only ghosts spotted in the last two seconds. For example, spotted at 10.0, it
        // counts until Time.time passes 12.0.
        if (enemy != null && enemy.IsChasing && enemy.LastSpotted + 2 >= Time.time) {
          chasingCount ++;
        }
      }
    }

    if (chasingCount > 0 && !LevelController.IsCompleted) {
      _ghostNoises.Play(chasingCount);
    } else {
      _ghostNoises.Stop();
    }
  }

  public void InnocentCalling(bool calling, int area)
  {
    foreach (GameObject item in _enemies) {       
      item.GetComponent<Enemy>().InnocentCalling = calling;
    }
  }

  public void WakeUpAllEnemies() {
    // Guarded so repeated calls do not restart fades on already visible ghosts. Fades still
    // running from a recent sleep are dropped first, so they cannot hide the woken ghosts.
    if (!_enemiesAwake) {
      StopAllCoroutines();
      foreach (GameObject enemy in _enemies) {
        LevelController.ApplyEffectsVolume(enemy.transform);
        enemy.SetActive(true);
        ChangeChildrenState(enemy.transform, true, true);
      }
      
      _enemiesAwake = true;
    }
  }

  /// <summary>
  /// The fades run on this controller, not on the enemy, so they keep ticking after the root below
  /// is deactivated.
  /// </summary>
  public void SleepAllEnemies() {
    if (_enemiesAwake) {
      foreach (GameObject enemy in _enemies) {
        ChangeChildrenState(enemy.transform, false, true);
        enemy.SetActive(false);
      }
      
      _enemiesAwake = false;
    }
  }

  /// <summary>
  /// Adds 0.01 alpha per frame until it reaches 0.6. From zero that takes about 60 frames, so the
  /// duration depends on frame rate.
  /// </summary>
  private IEnumerator FadeGhostIn(Transform ghost) {
    while(ghost.renderer.material.color.a < 0.6f) {
      ghost.renderer.material.color = new Color(ghost.renderer.material.color.r, ghost.renderer.material.color.g, ghost.renderer.material.color.b, ghost.renderer.material.color.a + 0.01f);
      yield return null;
    }
  }

  private IEnumerator FadeGhostOut(Transform ghost) {
    while(ghost.renderer.material.color.a > 0f) {
      ghost.renderer.material.color = new Color(ghost.renderer.material.color.r, ghost.renderer.material.color.g, ghost.renderer.material.color.b, ghost.renderer.material.color.a - 0.01f);
      yield return null;
    }
    
    ghost.gameObject.SetActive(false);
  }

  public void EnableAllEnemies() {

  }

  public void DisableAllEnemies() {

  }
}
