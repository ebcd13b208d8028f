/*
 * Keeps one shared list of attachment upload items for the whole process, reached through
 * Instance, plus two running byte totals that callers update directly to show progress across all
 * mails. Add, Remove, Clear and Find each lock the current list object before touching it, log
 * their begin and end through Logger, and catch any exception, logging it rather than passing it
 * to the caller. Clear drops every item of one mail at once, while Find looks up a single item by
 * its stored attachment object.
 */
using System;
using System.Collections.Generic;
using CommonHelper;

namespace MelbeNex
{
     /// <summary>
     /// Process-wide list of attachments being uploaded, with running byte totals for progress
     /// across all mails.
     /// </summary>
     public class EvritraAttachments
    {  
        /// <summary>
        /// Created on first use with the runtime type name as its category, then reused for every
        /// later call.
        /// </summary>
        public CommonHelper.ILogger Logger
        {
            get 
              {
                if (logger == null)
                {
                    logger = LoggerManager.Instance.Create(TypeEnum.Log4Net, this.GetType().ToString());
                }
                return logger;
              }
        }
        
        private static EvritraAttachments instance = null;
      
        /// <summary>
        /// Lazily created without a lock, so the first access is expected from one thread.
        /// </summary>
        public static EvritraAttachments Instance
        {
            get 
            {
                if (instance == null)
                {
                    instance = new EvritraAttachments();
                }
                return instance; 
            }
        }

        /// <summary>
        /// The setter swaps the whole list, so items left in the old list are no longer seen by
        /// Add, Remove, Clear or Find.
        /// </summary>
        private List<EvritraAttachmentItem> evritraAttachmentItemList = new List<EvritraAttachmentItem>();    

        private EvritraAttachments()
        {
        }

        public static object lockobject = new object();

        public List<EvritraAttachmentItem> EvritraAttachmentItemList
        {
            get { return evritraAttachmentItemList; }
            set { evritraAttachmentItemList = value; }
        }

        /// <summary>
        /// None of the list methods change either total; callers have to keep them in step with the
        /// items they add or remove.
        /// </summary>
        private long _AllMailAllAttachmentAllLength = 0;

        public long AllMailAllAttachmentAllLength
        {
            get { return _AllMailAllAttachmentAllLength; }
            set { _AllMailAllAttachmentAllLength = value; }
        }

        /// <summary>
        /// Read against AllMailAllAttachmentAllLength for overall progress: 30 uploaded of 120
        /// total bytes is 25 percent. Both totals start at 0, so check the total before dividing.
        /// </summary>
        private long _PastUploadAllMailAllAttachmentAllLength = 0;

        public long PastUploadAllMailAllAttachmentAllLength
        {
            get { return _PastUploadAllMailAllAttachmentAllLength; }
            set { _PastUploadAllMailAllAttachmentAllLength = value; }
        }

        public void AddEvritraAttachmentItem(EvritraAttachmentItem lenovoattachmentitem)
        {

            try
            {
                Logger.Debugs("AddEvritraAttachmentItem Begin...");

                // The list itself is the lock, not lockobject. Replacing the list through the
                // setter means later callers lock a different object than earlier ones.
                lock (Instance.EvritraAttachmentItemList)
                {

                    // No duplicate check: adding the same item twice lists it twice, and a null
                    // item is accepted as well.
                    EvritraAttachmentItemList.Add(lenovoattachmentitem);
                }
                Logger.Debugs("AddEvritraAttachmentItem End...");

            }
            catch (Exception ex)
            {
                Logger.Debugs("AddEvritraAttachmentItem Ex...");
                Logger.Debugs(ex);
            }

        }

        public void RemoveEvritraAttachmentItem(EvritraAttachmentItem lenovoattachmentitem)
        {

            try
            {
                Logger.Debugs("RemoveEvritraAttachmentItem Begin...");

                lock (Instance.EvritraAttachmentItemList)
                {

                    // EvritraAttachmentItem has no Equals override, so this removes the first
                    // entry that is the same object; an item that is not listed leaves the list
                    // unchanged.
                    EvritraAttachmentItemList.Remove(lenovoattachmentitem);
                }

                Logger.Debugs("RemoveEvritraAttachmentItem End...");

            }
            catch (Exception ex)
            {
                Logger.Debugs("RemoveEvritraAttachmentItem Ex...");
                Logger.Debugs(ex);
            }

        }

     
        public void ClearEvritraAttachmentItem(int mailId)
        {

            try
            {
                Logger.Debugs("ClearEvritraAttachmentItem Begin...");

                lock (Instance.EvritraAttachmentItemList)
                {
                   
                    // Walks backwards so RemoveAt does not shift the elements that are still to be
                    // visited. A mail with no items leaves the list unchanged.
                    for (int i = EvritraAttachmentItemList.Count - 1; i > -1; i--)
                    {
                        // Only MailId is compared, so items of other mails stay in place whatever
                        // their upload state.
                        if (EvritraAttachmentItemList[i].MailId == mailId)
                        {
                            EvritraAttachmentItemList.RemoveAt(i);
                        }
                    }

                }
                Logger.Debugs("ClearEvritraAttachmentItem End...");

            }
            catch (Exception ex)
            {
                Logger.Debugs("ClearEvritraAttachmentItem Ex...");
                Logger.Debugs(ex);
            }


        }
        /// <summary>
        /// Find Attachment Item node by mailid and object attachment
        /// </summary>
        public EvritraAttachmentItem FindAttachmentItem(int mailId, object attachment)
        {
            try
            {
                Logger.Debugs("FindAttachmentItem Begin...");

                EvritraAttachmentItem evritraAttachmentItem = null;

                lock (Instance.EvritraAttachmentItemList)
                {
                    // Scans in insertion order and stops at the first item holding the same
                    // attachment reference, so with duplicates the earliest one is returned.
                    foreach (EvritraAttachmentItem item in EvritraAttachmentItemList)
                    {
                        if (item.OutlookAttachment == attachment)
                        { evritraAttachmentItem = item; break; }
                    }
                }

                Logger.Debugs("FindAttachmentItem End...");

                // Null here means no listed item holds this attachment object.
                return evritraAttachmentItem;

            }
            catch (Exception ex)
            {
                Logger.Debugs("FindAttachmentItem Ex...");
                Logger.Debugs(ex);
                // A caught error also returns null, so callers cannot tell it apart from a missing
                // item.
                return null;
            }
        }

        private ILogger logger;

    }
}
