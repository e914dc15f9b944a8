/*
 * Keeps a static list of decor pieces on top of the Piece list handling, with a per-instance flag
 * so that adding twice or removing without an add logs a warning and changes nothing.
 */
using System.Collections.Generic;
using QuareVia;
using UnityEngine;

namespace Dungeon {
public abstract class Decor : Piece {

   static List<Decor> s_decors = new List<Decor>();

   bool m_decorAdded;

   protected Decor() {
   }

   protected void InitializeDecor(string name, Int2 pos) {
      InitializePiece(name, pos);
   }

   protected override void Release() {
      base.Release();
   }

   protected override void ListAdd() {
      base.ListAdd();
      // A second ListAdd with no ListRemove in between leaves the list unchanged, so each decor
      // appears in it at most once.
      if (!m_decorAdded) {
         s_decors.Add(this);
         m_decorAdded = true;
      }
      else {
         Debug.LogWarning("Decor not added: " + name);
      }
   }

   protected override void ListRemove() {
      if (m_decorAdded) {
         s_decors.Remove(this);
         m_decorAdded = false;
      }
      else {
         Debug.LogWarning("Decor not removed: " + name);
      }
      base.ListRemove();
   }

}

}
