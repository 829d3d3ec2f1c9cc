/*
 * Base for documents with optional undo history. The constructor checks the flags, creates an
 * ActionQueue when undo is on, and builds a HistoryManager over it when history is on. That
 * manager is stored in the inherited owner field, which child properties receive as their history.
 * With history but without undo, the manager is given a null queue. GetHistory returns owner.
 */
using System;
using OloLocalize;

namespace App.Ui {

//=========================================================================================

   abstract internal class HistoryDocument : AbstractProperty
   {
      /// <summary>
      /// Null unless undo support was requested. Its depth is bounded by pMaxUndoLevel.
      /// </summary>
      public ActionQueue UndoStack;

   //=====================================================================================

      protected abstract string GetDocumentKind();

      public HistoryDocument( string pID, bool pHistorySupport,
                              bool pUndoSupport, int pMaxUndoLevel ) : base( pID, null )
      {
         bool constructed = false;
         try
         {
            // sanity
            if( pUndoSupport == true )
            {
               if( pHistorySupport == false )
               {
                  throw new ArgumentError
                  (
                     Translations.InternalError,
                     "The pUndoSupport argument cannot be true when pHistorySupport is false. Undo support requires history support.",
                     25,
                     "XXXOLODlyfjfxhOoNzFyarWfBczfyzHGOQDBsSMUzLaxEJjMTEdyzWLGGUvpIKAqoJUlnOLOXXX",
                     "Wed Jul 24 15:14:38 2019",
                     "XXXOLOOhEnHDRotsXbwbYFrZyilnVvurRlqmlbYfPUtbIuWOkGCSNbMCvPHXnMTUjGIGIFceFYpxmDIOLOXXX"
                  );
               }

               if( pMaxUndoLevel < 2 )
               {
                  throw new ArgumentError
                  (
                     Translations.InternalError,
                     "The pMaxUndoLevel argument must be greater or equal to two.",
                     30,
                     "XXXOLODlyfjfxhOoNzFyarWfBczfyzHGOQDBsSMUzLaxEJjMTEdyzWLGGUvpIKAqoJUlnOLOXXX",
                     "Wed Jul 24 15:14:38 2019",
                     "XXXOLOOhEnHDRotsXbwbYFrZyilnVvurRlqmlbYfPUtbIuWOkGCSNbMCvPHXnMTUjGIGIFceFYpxmDIOLOXXX"
                  );
               }

               UndoStack = new ActionQueue( pMaxUndoLevel );
            }

            // Without history, owner keeps whatever the base constructor set from its null history
            // argument. constructed is set before returning, so the finally block does not
            // dispose.
            if( pHistorySupport == false )
            {
               constructed = true;
               return;
            }

            owner = new HistoryManager( UndoStack );
            constructed = true;
         }
         finally
         {
            if( !constructed )
               base.Dispose( true );
         }
      }
      
      //====================================================================================

      public HistoryManager GetHistory()
      { return owner; }

      /// <summary>
      /// Both branches only forward to the base with the same flag; the try block is empty, so
      /// there is nothing of its own to release.
      /// </summary>
      protected override void Dispose(Boolean pDisposing)
      {
         if(pDisposing==true)
         {
            try
            {
            }
            finally
            {
               base.Dispose(true);
            }
         }
         else
         {
            base.Dispose(false);
         }
      }
   }

//=========================================================================================

} // namespace App.Ui
