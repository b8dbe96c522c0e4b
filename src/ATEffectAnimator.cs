/*
 * Gives the rest of the game static calls for screen effects: blood and frost overlay fades, a
 * background-music crossfade, camera blur, twirl and field-of-view changes, and animated text.
 * Every static method reaches its state through Instance or m_ani, and both are set in
 * OnFirstInitialization, so no call may run before that. Two nested FloatInterpolator subclasses
 * do the overlay and music work. The static methods only start or cancel them, and
 * SetupActionsOnce adds them to the actor's action pool. Overlay images and text widgets are
 * injected later through the Set... methods; until then the overlay fades do nothing and the text
 * methods return early.
 */
using System;
using Tangent.Game;
using TextFx;
using UnityEngine;
using UnityEngine.UI;

public class ATEffectAnimator : Actor
{
    /// <summary>
    /// Static like Instance, so every call uses the animator found on the last initialised
    /// instance.
    /// </summary>
    private static Animator m_ani;
    public static ATEffectAnimator Instance;
    public Image m_bloodEffect;
    public Image m_frostEffect;
    public GameObject m_speedLine;
    public TextFxUGUI m_text;
    public TextFxUGUI m_dayAndNighttext;
    private FadeInOut m_bloodEffecter = new FadeInOut();
    private FadeInOut m_frostEffecter = new FadeInOut();
    private SoundFadeInOut m_soundChanger = new SoundFadeInOut();

    /// <summary>
    /// t covers the whole pulse: t = 1 fades the blood image in over 0.5 and back out over 0.5 (see
    /// SetFadeInOut).
    /// </summary>
    public static void Bloodeffect(float t)
    {
        Instance.m_bloodEffecter.SetFadeInOut(t);
    }

    public static void CancelChangeBGM()
    {
        Instance.m_soundChanger.Cancel();
    }

    /// <summary>
    /// The 0.5 is split evenly: 0.25 to fade the current track out, then 0.25 to fade the new one
    /// in.
    /// </summary>
    public static void ChangeBGM(string name)
    {
        Instance.m_soundChanger.ChangeBGM(name, 0.5f);
    }

    public static void FlyToCamera()
    {
        PlayAnimation("bumpwall", 0f);
    }

    /// <summary>
    /// Does nothing until SetFrostImg has given the interpolator a target. Turning on fades alpha
    /// from 0 to 1 and leaves the image active afterwards; turning off fades only if the image is
    /// currently active.
    /// </summary>
    public static void Frosteffect(bool active, float t)
    {
        if (Instance.m_frostEffecter != null)
        {
            if (Instance.m_frostEffecter.GetTargetImg() != null)
            {
                Instance.m_frostEffecter.Cancel();
                if (active)
                {
                    Instance.m_frostEffecter.SetFadeIn(t, true);
                }
                else
                {
                    Instance.m_frostEffecter.SetFadeOutwhileActive(t, true);
                }
            }
        }
    }

    protected override void OnFirstInitialization()
    {
        base.OnFirstInitialization();
        Instance = this;
        m_ani = base.gameObject.GetComponentInChildren<Animator>();
    }

    protected override void OnInitialization()
    {
    }

    /// <summary>
    /// A zero duration restarts the state at normalised time 0 on the default layer instead of
    /// blending, so FlyToCamera always replays "bumpwall" from its first frame.
    /// </summary>
    private static void PlayAnimation(string anim, float transitionDuration = 0f)
    {
        if (transitionDuration != 0f)
        {
            m_ani.CrossFade(anim, transitionDuration);
        }
        else
        {
            m_ani.Play(anim, -1, 0f);
        }
    }

    /// <summary>
    /// On passes 0.005 and 0.5 to the camera blur, off passes 0 and 0.3; the speed lines and the
    /// wide field of view follow the same flag.
    /// </summary>
    public static void RadialBlur(bool on)
    {
        if (on)
        {
            TomInGameCamera.Instance.Blur(0.005f, 0.5f);
        }
        else
        {
            TomInGameCamera.Instance.Blur(0f, 0.3f);
        }
        Instance.m_speedLine.SetActive(on);
        WideFOV(on);
    }

    public static void RadialBlurOut(float v, float t)
    {
        TomInGameCamera.Instance.BlurOut(v, t);
    }

    public void SetAnimatorInt(string param, int value)
    {
        m_ani.SetInteger(param, value);
    }

    public void SetBloodImg(Image blood)
    {
        m_bloodEffect = blood;
        this.m_bloodEffecter.SetTarget(this.m_bloodEffect);
    }

    public void SetDayAndNightEffectText(TextFxUGUI text)
    {
        m_dayAndNighttext = text;
    }

    public void SetEffectText(TextFxUGUI text)
    {
        m_text = text;
    }

    public void SetFrostImg(Image frost)
    {
        m_frostEffect = frost;
        this.m_frostEffecter.SetTarget(this.m_frostEffect);
    }

    /// <summary>
    /// Unlike ShowTextDayAndNight, this also activates the widget, so it shows even if it was
    /// hidden; animation 0 plays from time 0.
    /// </summary>
    public static void SetText(string text)
    {
        if (Instance.m_text != null)
        {
            TextFxUGUI textInstance = Instance.m_text;
            textInstance.gameObject.SetActive(true);
            textInstance.SetText(text);
            textInstance.AnimationManager.PlayAnimation(0f, 0);
        }
    }

    public static void SetTextDayAndNight(Color32 color)
    {
        if (Instance.m_dayAndNighttext != null)
        {
            TextFxUGUI textInstance = Instance.m_dayAndNighttext;
            textInstance.color = color;
        }
    }

    protected override void SetupActionsOnce()
    {
        base.AddToActionPool(this.m_soundChanger);
        base.AddToActionPool(this.m_bloodEffecter);
        base.AddToActionPool(this.m_frostEffecter);
    }

    public static void ShowTextDayAndNight(string text)
    {
        if (Instance.m_dayAndNighttext != null)
        {
            TextFxUGUI textInstance = Instance.m_dayAndNighttext;
            textInstance.SetText(text);
            textInstance.AnimationManager.PlayAnimation(0f, 0);
        }
    }

    public static void Twirl(bool clockwise, float t)
    {
        TomInGameCamera.Instance.Twirl(clockwise, t);
    }

    /// <summary>
    /// 60 is the normal and 100 the widened field of view; both directions pass 0.5 to the camera.
    /// </summary>
    public static void WideFOV(bool on)
    {
        float oldView = 60f;
        float newView = 100f;
        if (on)
        {
            TomInGameCamera.Instance.Fov(newView, 0.5f);
        }
        else
        {
            TomInGameCamera.Instance.Fov(oldView, 0.5f);
        }
    }

    /// <summary>
    /// Fades the alpha of one Image, either one way or as an in-then-out pulse, and may deactivate
    /// the image when a fade ends.
    /// </summary>
    private class FadeInOut : FloatInterpolator
    {
        /// <summary>
        /// True only during the fade-in half of a pulse; completion then starts the fade-out half
        /// over fHalftime.
        /// </summary>
        private bool fadeInout;
        private float fHalftime;
        /// <summary>
        /// When true, finishing a fade leaves the image active; Frosteffect sets it on fade-in so
        /// the frost stays visible.
        /// </summary>
        private bool ignoreActiveControl;
        private Image m_target;

        public Image GetTargetImg()
        {
            return this.m_target;
        }

        /// <summary>
        /// The pulse branch comes first; SetFadeout clears fadeInout, so the next completion
        /// reaches the deactivate branch.
        /// </summary>
        protected override void OnExecutionCompletion(bool canceled)
        {
            if (this.m_target != null)
            {
                if (this.fadeInout)
                {
                    this.SetFadeout(this.fHalftime);
                }
                else if (!this.ignoreActiveControl)
                {
                    this.m_target.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only alpha comes from Get(); the image's RGB is kept. Without a target the base update
        /// is skipped as well.
        /// </summary>
        protected override void OnUpdate()
        {
            if (this.m_target != null)
            {
                base.OnUpdate();
                Color color = this.m_target.color;
                color.a = base.Get();
                this.m_target.color = color;
            }
        }

        /// <summary>
        /// A non-positive t sets alpha to 1 at once without starting the interpolator.
        /// </summary>
        public void SetFadeIn(float t, bool ignoreactive = false)
        {
            if (this.m_target != null)
            {
                this.fadeInout = false;
                this.ignoreActiveControl = ignoreactive;
                this.m_target.gameObject.SetActive(true);
                if (t > 0f)
                {
                    base.Init(0f);
                    base.Set(1f, t);
                }
                else
                {
                    Color color = this.m_target.color;
                    color.a = 1f;
                    this.m_target.color = color;
                }
            }
        }

        public void SetFadeInOut(float t)
        {
            if (this.m_target != null)
            {
                // With t = 2, fHalftime = 1: one unit fading in, then one fading out, started from
                // OnExecutionCompletion.
                this.fHalftime = t * 0.5f;
                this.SetFadeIn(this.fHalftime, false);
                // Must come after SetFadeIn, which resets fadeInout to false.
                this.fadeInout = true;
            }
        }

        public void SetFadeout(float t)
        {
            if (this.m_target != null)
            {
                this.fadeInout = false;
                this.ignoreActiveControl = false;
                this.m_target.gameObject.SetActive(true);
                if (t > 0f)
                {
                    base.Init(1f);
                    base.Set(0f, t);
                }
                else
                {
                    // With non-positive t, alpha drops to 0 at once and any running interpolation
                    // is cancelled.
                    Color color = this.m_target.color;
                    color.a = 0f;
                    this.m_target.color = color;
                    this.Cancel();
                }
            }
        }

        /// <summary>
        /// Needs a target, which Frosteffect checks first. Fades only when the image's own active
        /// flag equals checkactive, so passing true leaves an already hidden image alone.
        /// </summary>
        public void SetFadeOutwhileActive(float t, bool checkactive)
        {
            if (this.m_target.gameObject.activeSelf == checkactive)
            {
                this.SetFadeout(t);
            }
        }

        public void SetTarget(Image target)
        {
            this.m_target = target;
        }
    }

    /// <summary>
    /// Crossfades background music in two halves on one interpolator: volume falls to 0, the new
    /// track starts, then volume rises back to 1.
    /// </summary>
    private class SoundFadeInOut : FloatInterpolator
    {
        private bool changeing;
        private string changeSoundName = string.Empty;
        private float changeTime;
        private bool fadeInOut;

        /// <summary>
        /// Skipped while BGM is muted or the requested track is already playing.
        /// </summary>
        public void ChangeBGM(string changeName, float t)
        {
            if (!RennoTro.SoundMgr.IsBGM_Muted() && !RennoTro.SoundMgr.GetCurPlayingBgm().Equals(changeName))
            {
                this.changeSoundName = changeName;
                this.fadeInOut = false;
                this.changeTime = t * 0.5f;
                base.Init(1f);
                base.Set(0f, this.changeTime);
            }
        }

        /// <summary>
        /// After an uncancelled first half, the second half starts and fadeInOut becomes true, so
        /// the next completion restores full volume. A cancel also lands in the else branch; during
        /// the first half it means the new track is never played.
        /// </summary>
        protected override void OnExecutionCompletion(bool canceled)
        {
            if (!this.fadeInOut && !canceled)
            {
                base.Init(0f);
                base.Set(1f, this.changeTime);
                this.fadeInOut = true;
                RennoTro.SoundMgr.PlayBGM(this.changeSoundName);
            }
            else
            {
                RennoTro.SoundMgr.SetBGM_Volume(1f);
            }
        }

        /// <summary>
        /// Volume follows normalised execution time, not Get(): 0.25 through the first half gives 1
        /// − 0.25 = 0.75, and through the second half it gives 0.25.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();
            float t = base.GetNormalizedExecutionTime();
            if (!this.fadeInOut)
            {
                t = 1f - base.GetNormalizedExecutionTime();
            }
            RennoTro.SoundMgr.SetBGM_Volume(t);
        }
    }
}
