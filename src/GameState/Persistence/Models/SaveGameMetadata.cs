/*
 * Describes one stored save: its ID, last-modified time and the info text shown when choosing
 * between saves.
 */
using System;

namespace GameState.Persistence.Models
{
    public class SaveGameMetadata
    {
        public string ID;
        public DateTime LastModifiedDate;
        public string Info;
    }
}
