/*
 * Holds any game model and exposes its ID, name key, lock state and price, read live on each
 * access. GameUIModel and its lookups match wrappers to models by this ID.
 */
using GameState.Models;

namespace GameState.UIModels
{
    public abstract class UIModelBase
    {
        ModelBase _model;
        public UIModelBase(ModelBase model)
        {
            _model = model;
        }

        public string ID
        {
            get { return _model.ID; }
        }

        public string Name_BabelID
        {
            get { return _model.Name_BabelID; }
        }

        public bool Locked
        {
            get { return _model.Locked; }
        }
        
        public int Price
        {
            get { return _model.Price; }
        }

       
    }
}
