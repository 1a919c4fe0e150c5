/*
 * Expanding blast that scrolls its texture over about 1.17 seconds and each frame has Gameplay
 * kill enemies within a growing angle of the user. It keeps facing the user until it destroys
 * itself. Init must run before the first Update, and StartBlast begins the sweep.
 */
using UnityEngine;

using Core.Audio;
using Core.Utils;

public class NukeBlast : BaseBehaviour
{
    private const float MIN_UV_SCROLL_VALUE = -0.25f;
    private const float MAX_UV_SCROLL_VALUE = 0.1f;
    private const float KILL_TOTAL_ANGLE = 180f;
    private const float KILL_PORTION = 0.35f;

    [SerializeField]
    private float m_uvScrollSpeed = 0.3f;
    private float m_uvScrollValue = MIN_UV_SCROLL_VALUE;
    private Material m_blastMaterial;
    private User m_user;
    private bool m_blastActive;
    private float m_lifeTime;
    private float m_lifeSpan;

    public void Init(User user)
    {
        m_uvScrollValue = MIN_UV_SCROLL_VALUE;
        m_blastActive = false;
        Renderer renderer = GetComponent<Renderer>();
        // Renderer.material gives this renderer its own material instance, so the offset change
        // affects only this blast.
        m_blastMaterial = renderer.material;
        m_user = user;
        SetOrientation();
        // 0.35 / 0.3 ≈ 1.17 s, the time the scroll takes to climb from -0.25 to its 0.1 cap.
        m_lifeSpan = KILL_PORTION / m_uvScrollSpeed;
        m_lifeTime = 0;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.NUKE, AudioChannels.CHANNEL_SFX);
    }

    public void StartBlast()
    {
        m_blastActive = true;
    }

    protected override void Update()
    {
        if (m_blastActive)
        {
            m_uvScrollValue += Time.deltaTime * m_uvScrollSpeed;
            m_uvScrollValue = Mathf.Min(m_uvScrollValue, MAX_UV_SCROLL_VALUE);
            m_blastMaterial.SetTextureOffset("_MainTex", new Vector2(0, m_uvScrollValue));
            // Maps scroll progress to 0 to 180 degrees: after 0.5 s the scroll is -0.1, giving 180
            // * 0.15 / 0.35 ≈ 77 degrees.
            float killRange = KILL_TOTAL_ANGLE * ((m_uvScrollValue - MIN_UV_SCROLL_VALUE) / KILL_PORTION);
            MonoSingleton<Gameplay>.Instance.KillEnemiesWithinRange(killRange);
            LifeTimer();
        }

        SetOrientation();
    }

    private void SetOrientation()
    {
        Vector3 directionVector = m_user.transform.position - transform.position;
        // Turns the blast so its local up axis points at the user; this runs every frame, even
        // before StartBlast.
        transform.rotation = Quaternion.FromToRotation(Vector3.up, directionVector);
    }

    private void LifeTimer()
    {
        m_lifeTime += Time.deltaTime;
        if (m_lifeTime > m_lifeSpan)
        {
            Destroy(gameObject);
        }
    }
}
