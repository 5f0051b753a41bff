/*
 * Shows the level score as a slider with star markers placed along its width at each star's score
 * threshold. Awake caches the child Slider, the "Stars" and "StarsActive" containers and the
 * EffectProc. Start reads the selected level's semicolon-separated star scores, takes the third as
 * the slider maximum and places the markers. While enabled, the component listens to the
 * GameStatistic stats "t_score" and "t_stars". A score change is stored and animated in the next
 * Update through UISliderFx, and a star change reveals the matching active star. Update also keeps
 * fillPS at the slider's filled fraction.
 */
using UnityEngine;
using UnityEngine.UI;
using Fx;

// used for score progress bar
public class UIScoreBar : MonoBehaviour
{
    public RectTransform fillPS;
    // current score progress
    private Slider slider;
    private RectTransform stars;
    private RectTransform starsActive;
    private EffectProc effectProc;
    /// <summary>
    /// Pending score from OnChangeScore; 0 means nothing waits to be animated.
    /// </summary>
    private float curValue;

    private void Awake()
    {
        slider = GetComponentInChildren<Slider>();
        slider.value = 0;
        stars = transform.Find("Stars") as RectTransform; // stars progresss
        starsActive = transform.Find("StarsActive") as RectTransform;
        effectProc = GetComponent<EffectProc>();
    }

    private void Start()
    {
        LevelManager.LevelData data = LevelManager.inst.selectLevelData;
        string[] scoreByStar = data.starsScore.Split(';');
        // max score from scores by star
        float maxScore = float.Parse(scoreByStar[2]);
        slider.maxValue = maxScore;
        float totalWidth = stars.rect.width;
        for (int i = 0; i < scoreByStar.Length; i++)
        {
            // score by star
            float scoreByStarI = float.Parse(scoreByStar[i]);
            // Marker i is the i-th child of Stars, so Stars needs at least as many children as
            // there are thresholds.
            RectTransform star = stars.GetChild(i) as RectTransform;
            // Markers sit at width times threshold over maximum: with width 300 and
            // "1000;2000;4000" they land at x = 75, 150 and 300.
            star.anchoredPosition = new Vector2(totalWidth * (scoreByStarI / maxScore), 0);

            // Copies the placed marker's world position so each lit star overlays its grey one.
            starsActive.GetChild(i).position = star.position;
        }
        RefreshSlider();
        RefreshStars();
    }

    private void OnStarComplete(float starsValue)
    {
        // Star count 1 maps to child index 0; a count of 0 gives -1 and returns early.
        var i = (int)(starsValue - 1);
        if (stars == null || starsActive == null || i < 0)
            return;
        Transform star = stars.GetChild(i);
        RectTransform starA = starsActive.GetChild(i) as RectTransform;
        starA.gameObject.SetActive(true);
        // The lit star is activated even when disabled; only the fly effect needs the component
        // enabled.
        if (enabled)
            FxManager.ShowStar(starA, star.position);
    }

    private void RefreshStars()
    {
        // star index
        var activeIndex = (int)(GameStatistic.inst.GetStatValue("t_stars") - 1);
        for (int i = 0; i < starsActive.childCount; i++)
        {
            RectTransform star = starsActive.GetChild(i) as RectTransform;
            var isActive = i <= activeIndex;
            star.gameObject.SetActive(isActive);
            // hide shine sprite for active star
            if (isActive)
                star.Find("shine").gameObject.SetActive(false);
        }
    }

    private void RefreshSlider()
    {
        if (slider)
        {
            slider.value = GameStatistic.inst.GetStatValue("t_score");
        }
    }

    private void OnEnable()
    {
        GameStatistic.inst.RegisterCallback("t_stars", OnStarComplete);
        GameStatistic.inst.RegisterCallback("t_score", OnChangeScore);
        RefreshSlider();
        RefreshStars();
    }

    private void OnDisable()
    {
        GameStatistic.inst.UnregisterCallback("t_score", OnChangeScore);
        GameStatistic.inst.UnregisterCallback("t_stars", OnStarComplete);
    }

    private void Update()
    {
        // A score change to exactly 0 leaves curValue at 0 and starts no animation.
        if (curValue != 0)
        {
            // Clearing first means only the newest slider tween runs.
            effectProc.ClearEffects();
            effectProc.AddEffect(new UISliderFx(slider, 0.2f, curValue));
            curValue = 0;
        }

        if (fillPS != null)
        {
            // Same scale as the markers: value 2000 of max 4000 on width 300 puts the fill head at
            // x = 150.
            fillPS.anchoredPosition = new Vector2(stars.rect.width * slider.value / slider.maxValue, 0);
        }
    }

    private void OnChangeScore(float value)
    {
        curValue = value;
    }
}
