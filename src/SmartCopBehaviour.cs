/*
 * Shows exactly one of two cop models according to the given cop type.
 */
using UnityEngine;

public class SmartCopBehaviour : MonoBehaviour
{
    public GameObject SwatCopModel;
    public GameObject TimeCopModel;

    public void SetCopType(Config.SmartCopType copType)
    {
        switch (copType)
        {
            // The default case falls through to SwatCop, so any unlisted type shows the swat
            // model.
            default:
            case Config.SmartCopType.SwatCop:
                TimeCopModel.SetActive(false);
                SwatCopModel.SetActive(true);
                break;
            case Config.SmartCopType.TimeCop:
                TimeCopModel.SetActive(true);
                SwatCopModel.SetActive(false);
                break;
        }
    }
}
