/*
 * Lets the user reorder list rows by dragging them up or down, and keeps a backing list in step
 * with the screen. Header rows cannot move, and a row can only move past rows of its own view
 * type. Each step of a drag swaps the matching list entries, and when the drag ends the whole
 * adapter redraws from the list.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter;
using EventApp.Models;
using System.Collections.Generic;

namespace EventApp
{
   public class MyItemTouchHelper : ItemTouchHelper.Callback
   {
      DialogRankingListAdapter adapter;
      List<NotificationOptions> tableItems;
      DialogRankingActionFragment frag;
      AppCompatActivity ctx;

      Dialogue DialoguelistItems;
      RecyclerView recyclerView;

      /// <summary>
      /// Adapter positions for the current drag step, where -1 means not yet set.
      /// </summary>
      public int dragFrom = -1;
      public int dragTo = -1;

      public MyItemTouchHelper(DialogRankingActionFragment _frag, AppCompatActivity _ctx, DialogRankingListAdapter adapter, List<NotificationOptions> tableItems, Dialogue DialoguelistItems, RecyclerView recyclerView)
      {
         this.adapter = adapter;
         this.tableItems = tableItems;
         this.frag = _frag;
         this.ctx = _ctx;
         this.DialoguelistItems = DialoguelistItems;
         this.recyclerView = recyclerView;
      }
      public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
      {
         // Header rows get no drag or swipe flags, so they stay in place.
         if (viewHolder.ItemViewType == DialogRankingListAdapter.DIALOG_HEADER)
            return MakeMovementFlags(0, 0);

         return MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, 0);
      }
      public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
      {
         if (viewHolder.ItemViewType != target.ItemViewType)
         {
            return false;
         }
         int fromPosition = viewHolder.AdapterPosition;
         int toPosition = target.AdapterPosition;

         if (dragFrom == -1)
         {
            dragFrom = fromPosition;
         }
         dragTo = toPosition;

         // Both positions reset after each swap, so a long drag becomes a chain of one-step swaps.
         // Dragging row 4 up to row 2 swaps 4 with 3, then 3 with 2.
         if (dragFrom != -1 && dragTo != -1 && dragFrom != dragTo)
         {
            reallyMoved(dragFrom, dragTo);
            dragFrom = dragTo = -1;
         }

         adapter.NotifyItemMoved(viewHolder.AdapterPosition, target.AdapterPosition);
         return true;
      }
      public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
      {

      }

      public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
      {
         base.ClearView(recyclerView, viewHolder);
         adapter.NotifyDataSetChanged();
      }

      private void reallyMoved(int dragFrom, int dragTo)
      {
         // Adapter position 0 has no list entry, so list index is position minus one. A move from
         // 3 to 2 swaps tableItems[2] and tableItems[1].
         if (dragFrom == 0 || dragTo == 0) return;

         var tmp = tableItems[dragFrom - 1];

         tableItems[dragFrom - 1] = tableItems[dragTo - 1];
         tableItems[dragTo - 1] = tmp;
      }
   }
}
