/*
 * Serializable series save record that adds no fields to the shared structure flags.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class PersistSeries : PersistStructureBase
    {
        
    }
}
