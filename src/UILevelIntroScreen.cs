/*
 * Level intro blood transition. As it starts, it fills in the translated level name and a subtitle
 * whose [current] and [max] tokens become the level's number and the number of levels in its
 * episode.
 */
using GameState;
using GameState.UIModels;
using TMPro;

public class UILevelIntroScreen : UIBloodTransition
{
	public TextMeshProUGUI _levelText;
	public TextMeshProUGUI _subtitle;

	public string _subtitleLocID;
	public string _token_CurrentLevel = "[current]";
	public string _token_MaxLevel = "[max]";

	public override void StartTransition(UIManager.OnTransitionCompleteEvent onTransitionCompleteEvent)
	{
		base.StartTransition(onTransitionCompleteEvent);

		_levelText.text = LocalizationManager.Instance.Translate(GameStateBehaviour.Instance.UIGameModel.PlayingLevel.Name_BabelID);
		
		_subtitle.text = LocalizationManager.Instance.Translate(_subtitleLocID);
		// Example: a subtitle "Level [current] of [max]" for level 3 of a 10-level episode reads
		// "Level 3 of 10".
		_subtitle.text = _subtitle.text.Replace(_token_CurrentLevel, GameStateBehaviour.Instance.UIGameModel.PlayingLevel.Number.ToString());
		_subtitle.text = _subtitle.text.Replace(_token_MaxLevel, GameStateBehaviour.Instance.UIGameModel.PlayingLevel.Episode.Levels.Length.ToString());
	}

    private void OnLoadLevel()
	{
		UIManager._instance.StartPlay();
	}
}
