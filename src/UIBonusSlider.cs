/*
 * Runs a timing minigame: a kill zone of random position and scaled width is placed on a slider
 * bar, a skull image tweens back and forth across the bar without end, and each frame the skull is
 * tinted with the kill colour while inside the zone. Initialize must run before StartBounce, since
 * zone width and bounce range come from the bar size captured there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIBonusSlider : MonoBehaviour 
{
    public float _bounceTime;
    public float _successRequirement = .7f;
    public RectTransform _killZone;
    public Color _killColor = new Color(131 / 255f, 0, 0, 1);
    public Image _skull;
    public RectTransform _sliderBarRectTransform;

    private Sequence _bounce;
    private float _killZoneShift;
    private float _originalHeight;
    private float _originalWidth;
    private Vector3 _killZoneInitialPosition;

    void Awake()
    {
    }

    public void Initialize () 
    {
        _originalWidth = _sliderBarRectTransform.sizeDelta.x;
        _originalHeight = _sliderBarRectTransform.sizeDelta.y;
        _killZoneInitialPosition = _killZone.localPosition;
    }

    public void StartBounce(float modifier)
    {
        KillTween();
        float zoneSize = _successRequirement;
        // Zone width is the bar's starting width times the requirement times the modifier; e.g.
        // 400 × 0.7 × 0.5 gives 140, with the height unchanged.
        _killZone.sizeDelta = new Vector2(_originalWidth * zoneSize * modifier, _originalHeight);
  
        float width = _sliderBarRectTransform.rect.width;
        // Random offset from the bar's left edge, at least 0.05 from either end of the bar.
        _killZoneShift = Random.Range(.05f, width - .05f);
        _killZone.localPosition = new Vector3(_sliderBarRectTransform.localPosition.x + _sliderBarRectTransform.rect.xMin + _killZoneShift, _killZoneInitialPosition.y, 0);
        Bounce();
    }

    void Update()
    {
        if(IsSuccesful())
            _skull.color = _killColor;
        else
            _skull.color = Color.white;
    }

    public void Bounce()
    {
        // Each cycle builds a new sequence and stores it, so KillTween stops whichever cycle is
        // currently running.
        _bounce = DOTween.Sequence();
     
        // The skull eases to the bar's x; the joined move then starts together with the interval
        // and eases to bar x plus the original width, so with bounceTime 1 a cycle takes 2 seconds
        // before OnComplete calls Bounce again. SetUpdate(true) keeps it moving at time scale 0.
        _bounce.Append(_skull.transform.DOLocalMoveX(_sliderBarRectTransform.localPosition.x, _bounceTime).SetEase(Ease.OutSine));
        _bounce.AppendInterval(_bounceTime/2);
        _bounce.Join(_skull.transform.DOLocalMoveX(_sliderBarRectTransform.localPosition.x+_originalWidth, _bounceTime).SetEase(Ease.InSine));
        _bounce.OnComplete(Bounce).SetUpdate(true);
    } 

    public bool IsSuccesful()
    {
        float skullLocal = _skull.transform.localPosition.x;
        float minKill = _killZone.localPosition.x + _killZone.rect.xMin;
        float maxKill = _killZone.localPosition.x + _killZone.rect.xMax;

        Debug.DrawLine(new Vector3(minKill, _killZone.localPosition.y, 0), new Vector3(maxKill, _killZone.localPosition.y, 0), Color.red);

        // Strict comparison: a skull exactly on a zone edge does not count.
        return skullLocal > minKill && skullLocal < maxKill;
    }

    public void KillTween()
    {
        if(_bounce != null)
            _bounce.Kill();
    }

}
