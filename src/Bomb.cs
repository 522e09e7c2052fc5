/*
 * Turns a Ball into a timed bomb. Each instance counts TimeToExplode down and fades in its
 * explosion radius during the last three seconds. When the time runs out on the master, the Ball
 * broadcasts RpcExplode. Explode then runs on every client: it plays sound and particles, and on
 * the master it kills players in range. It also hides the meshes for a second and resets the rope
 * and the ball. FixedUpdate keeps the fuse length tied to the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Photon.Pun;
using Photon.Realtime;
using Random = UnityEngine.Random;

public class Bomb : MonoBehaviour
{
    /// <summary>
    /// Static, so all bombs share it, and each bomb that starts later gets a different first timer.
    /// </summary>
    protected static float _startTime;

    public ParticleSystem ExplodeParticleSystem;

    protected ExplosionRadius ExplosionRadius;
    protected Ball Ball;

    public RopeRoot Fuse;
    public float TimeToExplode;
    protected GameManager GameManager;
    protected SkinnedMeshRenderer[] Renderer;
    protected RopeRoot RopeRoot;
    public AudioClip ExplosionSound;

    protected AudioSource AudioBall;
    protected float TimerReset = 15f;

    private void Awake()
    {
        ExplosionRadius = GetComponentInChildren<ExplosionRadius>();
        GameManager = FindObjectOfType<GameManager>();
        Renderer = GetComponentsInChildren<SkinnedMeshRenderer>();
        AudioBall = GetComponent<AudioSource>();
        Ball = GetComponent<Ball>();
        RopeRoot = GetComponentInChildren<RopeRoot>();
    }

    private void Start()
    {
        // Sequence from 0: 8, 13, 18, … 38. The next gives Max(8, 43) = 43, and 43 % 40 = 3, so
        // that bomb starts at 3 s. The one after returns to 8.
        _startTime = Mathf.Max(8, _startTime + 5);
        _startTime %= 40;
        TimeToExplode = _startTime;
    }

    private void Update()
    {
        TimeToExplode -= Time.deltaTime;

        if( TimeToExplode < 3 )
        {
            // Visibility rises from 0 at 3 s to 0.5 at 0 s.
            ExplosionRadius.SetVisiblitiy((1f - TimeToExplode / 3) * 0.5f);
        }else
        {
            ExplosionRadius.SetVisiblitiy(0);
        }

        if (TimeToExplode < 0 && PhotonNetwork.IsMasterClient)
        {
            // Only the master picks the new timer, a random value from TimerReset to twice it
            // (15–30 s by default), so every client receives the same value.
            Ball.photonView.RPC("RpcExplode", RpcTarget.All, Random.Range(TimerReset, TimerReset*2));
        }

    }

    public IEnumerator Explode(float newTimeToExplode)
    {
        TimeToExplode = newTimeToExplode;

        var controller = FindObjectOfType<Controller>();
        if (controller != null )
        {
            controller.CameraShakeTime = 0;
        }

        AudioBall.PlayOneShot(ExplosionSound);

        GetComponent<Rigidbody>().AddForce(new Vector3(1, 1), ForceMode.VelocityChange);

        var particleEffects = ExplodeParticleSystem.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particleEffects)
        {
            particle.Play();
        }

        if (PhotonNetwork.IsMasterClient && !GameManager.DebugImmortable)
        {
            // Keeps only players in the Play state, nearest first. When every living player is in
            // range, the loop stops one short so the farthest survives; with 3 alive and all in
            // range, the nearest two die. Protected players are skipped.
            var players = ExplosionRadius.PlayersInRange.FindAll( p => p.PlayerInfo.State == PlayerInfo.PlayerStateCode.Play);
            players.Sort((a, b) => Vector3.Distance(a.transform.position, transform.position).CompareTo(Vector3.Distance(b.transform.position, transform.position)));

            for (var i = 0; i < players.Count - (GameManager.PlayersAlive == players.Count ? 1: 0); i++)
            {
                if (!players[i].PowerUp.IsProtected)
                {
                    players[i].PlayerInfo.Dead(true);
                }
            }
        }

        foreach (var r in Renderer)
            r.gameObject.SetActive(false);

        // The meshes stay hidden for one second before the ball is relocated.
        yield return new WaitForSeconds(1);
        foreach (var r in Renderer)
            r.gameObject.SetActive(true);

        if (RopeRoot != null)
            RopeRoot.Reset();

        GetComponent<Ball>().ResetBall();
    }

    private void FixedUpdate()
    {
        // For example, 5 s left gives 0.5.
        Fuse.SetCompleteDistance(TimeToExplode / 10f);
    }
}
