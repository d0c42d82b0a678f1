/*
 * Grid dot for an album cover that can be locked. It stores the cover's state and mirrors it to
 * animator bools named after each State value, alongside a Selected bool. Select reapplies the
 * stored state, and both calls skip the animator while it is inactive.
 */
using System;
using UnityEngine;

public class UILockedAlbumCoverGridDot : UIAlbumCoverGridDotBase
{
    public UILockedInterface _lockedInterface;
    public Animator _animator;

    public string animParam_Selected = "Selected";
	private UIEpisodeAlbumCoverItem.State _state;
	
    public override void OnInitializse(UIAlbumCoverItem uiAlbumCoverItem)
    {
        base.OnInitializse(uiAlbumCoverItem);

        _lockedInterface = uiAlbumCoverItem;
    }

    public override void Select(bool select, int index, int previousIndex, bool immediate)
    {
        if(_animator.isActiveAndEnabled)
            _animator.SetBool(animParam_Selected, select);
        SetState(_state);
    }

	public void SetState(UIEpisodeAlbumCoverItem.State state)
	{
		_state = state;
		
		if(!_animator.isActiveAndEnabled)
		{
			return;
		}

		// All state bools are cleared before the current one is set, so exactly one stays true.
		var names = Enum.GetNames(typeof(UIEpisodeAlbumCoverItem.State));
		foreach(string name in names)
		{
    		_animator.SetBool(name, false);
		}

		_animator.SetBool(state.ToString(), true);
	}
}
