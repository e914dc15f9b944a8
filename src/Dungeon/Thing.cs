using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    //
    // A base class for most map objects
    //

    public abstract class Thing
    {
        /// <summary>
        /// The result of an attack roll.
        /// </summary>
        public enum     BoolHit { MISS, HIT, CRITICAL };

        private string  m_name;
        private bool    m_thingAdded;
        /// <summary>
        /// A registry shared by every Thing. Entries are added only through ListAdd and removed
        /// only through ListRemove.
        /// </summary>
        private static  List<Thing> s_things = new List<Thing>();

        //
        // Properties
        //

        public string name => m_name;
        
        //
        // Constructor not visible. Only used by deriving classes
        //

        protected Thing()
        { }

        //
        // Delete all things.
        //
        
        public static void DestroyThings ()
        {
            // Iterates backward because each Release removes its entry from s_things during the
            // loop.
            for (int index = s_things.Count - 1; index >= 0; index --)
                s_things[index].Release();
        }

        //
        // Initialize
        //
        
        protected void InitializeThing (string name)
        {
            // A null name falls back to "Thing", so name is never null once this has run.
            m_name = name ?? "Thing";
        }
        
        //
        // A way to delete created tiles.
        //
        
        protected virtual void Release ()
        {
            ListRemove();
        }

        //
        // List manipulation
        //
        
        protected virtual void ListAdd ()
        {
            // The flag guards against duplicate entries. Adding twice only logs a warning.
            if (!m_thingAdded)
            {
                s_things.Add (this);
                m_thingAdded = true;
            }
            else
                Debug.LogWarning ("Thing not added: " + name);
        }

        /// <summary>
        /// This is safe to call on a Thing that was never added; it only logs a warning.
        /// </summary>
        protected virtual void ListRemove ()
        {
            if (m_thingAdded)
            {
                s_things.Remove (this);
                m_thingAdded = false;
            }
            else
                Debug.LogWarning ("Thing not removed: " + name);
        }

        //
        // Update hit points. Default is to barf up an error.
        //

        public virtual void UpdateHitPoints (int points)
        {
            // Things that can take damage must override this. The default only logs an error.
            Debug.LogError (name + " takes no damage: " + GetType());
        }
    }
}
