/*
 * Draws a flickering arc from this object to each target using the attached particle emitter,
 * re-randomising its path every frame while a strike lasts. Setup pre-emits a run of particles per
 * target, keeps copies and empties the emitter. FireLightning opens a strike after an optional
 * random wait, and Update bends the copies with Perlin noise and pushes them back to the emitter
 * until the strike's end time. When a strike ends, Update schedules the next one, so strikes chain
 * until Stop clears the shared enabled flag.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class LightningBolt : MonoBehaviour
{
    public delegate void EventHandler();

    [SerializeField] private float _minInterval = 0.5f;
    [SerializeField] private float _maxInterval = 2f;
    [SerializeField] private float _minDuration = 0.1f;
    [SerializeField] private float _maxDuration = 0.5f;
    /// <summary>
    /// Only consulted when auto start is off and matching the parent is on.
    /// </summary>
    [SerializeField] private LightningBolt _parent;
    [SerializeField] private bool _autoStart = true;
    [SerializeField] private bool _moveEndLights = true;
    [SerializeField] private bool _matchParent = true;
    
    public Transform[] targets;
    public Light startLight;
    public Light[] endLights;
    public int zigs = 100;
    public float speed = 1f;
    public float scale = 1f;

    #region Properties

    public float MinInterval { get { return _minInterval; } set { _minInterval = value; } }
    public float MaxInterval { get { return _maxInterval; } set { _maxInterval = value; } }
    public float MinDuration { get { return _minDuration; } set { _minDuration = value; } }
    public float MaxDuration { get { return _maxDuration; } set { _maxDuration = value; } }
    public LightningBolt Parent { get { return _parent; } }

    #endregion

    #region Events
    public event EventHandler StartingStriking;
    public event EventHandler FinishedStriking;
    #endregion

    #region Unity Event Functions
    private void Start()
    {
        _audioSource = transform.GetComponent<AudioSource>();
        Setup();

        if(_autoStart)
        {
            Begin();
        }
        else if(_parent != null && _matchParent )
        {
            // Subscribing instead of calling ties this bolt to the parent, so it begins striking
            // when the parent does and is disabled when the parent finishes.
            _parent.StartingStriking += Begin;
            _parent.FinishedStriking += Stop;
        }
    }
    #endregion

    #region Public Functions
    public void Begin()
    {
        _enabled = true;
        // Passing false skips the interval wait, so the first strike begins on the next coroutine
        // step; the strike chain already waiting is dropped so that only one chain runs.
        StopAllCoroutines();
        StartCoroutine(FireLightning(false));
    }

    public void Setup()
    {
        // With zigs of 100 this is 0.01, so points step through lerp fractions 0 to 0.99 and the
        // last point sits just short of the target.
        oneOverZigs = 1f / zigs;

        particleEmitter.emit = false;
        particles = new Particle[targets.Length][];

        for(var i = 0; i < targets.Length; i++)
        {
            // Emitted particles accumulate, so target i's run occupies indices zigs*i up to
            // zigs*i+zigs-1, for example 200 to 299 for target 2 with 100 zigs.
            particleEmitter.Emit(zigs);
            particles[i] = new Particle[zigs];

            for(var ii = 0; ii < zigs; ii++)
            {
                particles[i][ii] = particleEmitter.particles[zigs * i + ii];
            }
        }

        // Emptying the emitter keeps anything from showing until Update supplies a strike.
        particleEmitter.particles = new Particle[0];
    }

    public void Stop()
    {
        _enabled = false;
    }
    #endregion

    #region Private Methods
    IEnumerator FireLightning(bool wait)
    {
        if(wait)
        {
            // Equal bounds use the value directly instead of drawing a random one.
            if(_minInterval == _maxInterval)
            {
                yield return new WaitForSeconds( _minInterval );
            }
            else
            {
                yield return new WaitForSeconds(Random.Range(_minInterval, _maxInterval));
            }
        }

        // Raised after the wait and before the strike is armed, so followers start in step with
        // this bolt.
        if(StartingStriking != null) 
            StartingStriking();

        _striking = true;
        _audioSource.Play();

        // The end time is absolute on Time.time; Update compares against it every frame.
        if(_minDuration == _maxDuration)
        {
            _endTime = Time.time + _minDuration;
        }
        else
        {
            _endTime = Time.time + Random.Range(_minDuration, _maxDuration);
        }
    }

    private void Update()
    {
        if(_enabled)
        {
            for(var i = 0; i < endLights.Length; i++)
            {
                // Lights with no matching target stay lit whenever a strike is active, while
                // lights whose target is null or inactive are switched off.
                if(_striking && (i >= targets.Length || targets[i] != null && targets[i].gameObject.activeSelf)) 
                    endLights[i].enabled = true;
                else 
                    endLights[i].enabled = false;
            }

            if(_striking)
            {
                if(noise == null) noise = new Perlin();

                // Each axis uses a different multiplier, so the three noise channels drift apart
                // instead of moving together.
                var timeX  = Time.time * speed * 0.1365143f;
                var timeY  = Time.time * speed * 1.21688f;
                var timeZ  = Time.time * speed * 2.5564f;

                // Slots belonging to null or inactive targets are left as default particles.
                Particle[] pts = new Particle[zigs * targets.Length];

                for(var i = 0; i < targets.Length; i++)
                {
                    if(targets[i] != null)
                    {
                        if(targets[i].gameObject.activeSelf)
                        {
                            for(var ii = 0; ii < particles[i].Length; ii++)
                            {
                                Vector3 position = Vector3.Lerp( transform.position, targets[i].position, oneOverZigs * ii );
                                Vector3 offset = new Vector3( noise.Noise(timeX + position.x, timeX + position.y, timeX + position.z),
                                                              noise.Noise(timeY + position.x, timeY + position.y, timeY + position.z),
                                                              noise.Noise(timeZ + position.x, timeZ + position.y, timeZ + position.z) );

                                // The offset grows with the fraction along the arc, so point 0
                                // stays pinned to this object and, with 100 zigs, point 50 gets
                                // half the full scale.
                                position +=  offset * scale * (ii * oneOverZigs);
                                particles[i][ii].position = position;
                                particles[i][ii].color = Color.white;
                                particles[i][ii].energy = 1f;

                                pts[i * zigs + ii] = particles[i][ii];
                            }
                        }
                        else
                        {
                            if(i < particleEmitter.particles.Length)
                            {
                                particleEmitter.particles[i] = new Particle();
                            }
                        }
                    }
                }

                if(Time.time < _endTime)
                {
                    particleEmitter.particles = pts;
                }
                else
                {
                    particleEmitter.particles = new Particle[0];
                    // Clearing the flag halts drawing until the scheduled coroutine starts the
                    // next strike.
                    _striking = false;
                    _audioSource.Stop();

                    if(FinishedStriking != null)
                        FinishedStriking();

                    // Passing true makes the next strike wait a random interval first.
                    StartCoroutine(FireLightning(true));
                }

                // After a strike ends the emitter is emptied, so end lights follow their targets
                // only while arcs are being drawn.
                if(particleEmitter.particleCount >= 2 && _moveEndLights && endLights.Length > 0)
                {
                    for(var i = 0; i < endLights.Length && i < targets.Length; i++)
                    {
                        if(targets[i] != null)
                            endLights[i].transform.position = targets[i].position;
                    }
                }
            }
        }
        else
        {
            // Stop's effect is applied here on every frame the bolt is disabled.
            bool wasStriking = _striking;
            foreach(var l in endLights)
            {
                l.enabled = false;
            }
            particleEmitter.particles = new Particle[0];
            _striking = false;
            _audioSource.Stop();

            // Raised only when a strike was still on, so once per strike and not on every disabled
            // frame.
            if(wasStriking && FinishedStriking != null)
                FinishedStriking();
        }
    }
    #endregion

    #region Private Variables

    private Perlin noise;
    private float oneOverZigs;
    private float _endTime;
    private bool _striking;
    private Particle[][] particles;
    private AudioSource _audioSource;
    private bool _enabled;
    #endregion
}
