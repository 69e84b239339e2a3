/*
 * Parses a movie box into its track boxes and a list of other recognised child boxes, and offers
 * lookups and a debug print over the result. ParseMoovBox walks the child boxes in order and hands
 * each body to the matching child parser. It appends the result to mTracks or mList, which it
 * creates afresh on each call. The Get functions then search those lists linearly: tracks by
 * track-header id or by position, and mvhd and mvex entries by type, returning the first match or
 * null. PrintMoovBox prints tracks before the other entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ContainerParser
{
    public class Moov
    {
        #region Parse Functions
        /*
        *  NAME: Moov::ParseMoovBox
        *  DESC: Parse the Movie Box
        *
        *  PARM:
        *           [IN]    uint8* aData           Data to parse, start of moov box
        *           [IN]    uint32 aDataLen        Length of data left to parse.
        *           [OUT]   MoovBox*               Moov Box parsed
        *
        *  RTNS
        *           uint32
        *
        */
        public static uint ParseMoovBox(MoovBox aMoovBox, byte[] aData, uint offset, uint aDataLen)
        {
            uint boxSz = 0;
            // bytesRead is an absolute position in aData that starts at offset, so the amount
            // consumed so far is always bytesRead - offset.
            uint bytesRead = offset;

            TrakBox aTrakBox = new TrakBox();
            MoovListEntry aMoovBoxEntry = new MoovListEntry();
            BoxHeader aBoxHeader = new BoxHeader();

            aMoovBox.mTracks = new LinkedList<TrakBox>();
            aMoovBox.mList = new LinkedList<MoovListEntry>();

            while ((bytesRead - offset) < aDataLen)
            {
                aBoxHeader = new BoxHeader();
                // boxSz is the length of the header itself as returned by ParseBoxHeader, while
                // aBoxHeader.mSize covers the whole box including that header.
                boxSz = Box.ParseBoxHeader(aBoxHeader, aData, bytesRead, aDataLen - (bytesRead - offset));

                // Stop at a box whose size does not fit in the data that is left.
                if (boxSz == 0 ||
                    aBoxHeader.mSize < boxSz ||
                    aBoxHeader.mSize > aDataLen - (bytesRead - offset) ||
                    (long)bytesRead + aBoxHeader.mSize > aData.Length)
                {
                    // Leaving the loop here counts only the bytes consumed before the bad header;
                    // with 40 bytes left and a header declaring 64, for example, parsing stops and
                    // those 40 bytes stay uncounted.
                    break;
                }

                // The header is consumed first, so each child parser below starts at its body and
                // is given mSize - boxSz bytes.
                bytesRead += boxSz;

                if (aBoxHeader.mType == Constants.TRAKBOX)
                {
                    // Track Box
                    aTrakBox = new TrakBox();
                    // mNextSample is set to 1 before the track body is parsed.
                    aTrakBox.mNextSample = 1;

                    aTrakBox.mBoxHeader = aBoxHeader;
                    // The position advances by what ParseTrakBox reports, not by the declared body
                    // size, so the next header is found correctly only if the track parser
                    // consumes its whole body.
                    bytesRead += Trak.ParseTrakBox(aTrakBox, aData, bytesRead, aBoxHeader.mSize - boxSz);
                    aMoovBox.mTracks.AddLast(aTrakBox);
                }
                else
                {
                    aMoovBoxEntry = new MoovListEntry();

                    if (aBoxHeader.mType == Constants.MVHDBOX)
                    {
                        aMoovBoxEntry.mType = eBoxType.kMvhd;
                        aMoovBoxEntry.mMvhdBox = new MvhdBox();
                        aMoovBoxEntry.mMvhdBox.mFullBox = new FullBox();

                        aMoovBoxEntry.mMvhdBox.mFullBox.mBoxHeader = aBoxHeader;
                        // As with tracks, the mvhd, mvex and udta parsers must each return their
                        // full body length, or bytesRead will not land on the next header.
                        bytesRead += Box.ParseMvhdBox(aMoovBoxEntry.mMvhdBox, aData, bytesRead, aBoxHeader.mSize - boxSz);
                    }
                    else if (aBoxHeader.mType == Constants.MVEXBOX)
                    {
                        aMoovBoxEntry.mType = eBoxType.kMvex;

                        aMoovBoxEntry.mMvexBox = new MvexBox();
                        aMoovBoxEntry.mMvexBox.mBoxHeader = aBoxHeader;
                        bytesRead += Box.ParseMvexBox(aMoovBoxEntry.mMvexBox, aData, bytesRead, aBoxHeader.mSize - boxSz);
                    }
                    else if (aBoxHeader.mType == Constants.UDTABOX)
                    {
                        aMoovBoxEntry.mType = eBoxType.kUdta;

                        aMoovBoxEntry.mUdtaBox = new UdtaBox();

                        aMoovBoxEntry.mUdtaBox.mBoxHeader = aBoxHeader;
                        bytesRead += Box.ParseUdtaBox(aMoovBoxEntry.mUdtaBox, aData, bytesRead, aBoxHeader.mSize - boxSz);
                    }
                    else
                    {
                        // Unrecognised boxes are skipped by their declared size and their header
                        // is printed, but nothing is added to mList.
                        aMoovBoxEntry = null;
                        bytesRead += aBoxHeader.mSize - boxSz;

                        Box.PrintBoxHeader(aBoxHeader);
                    }

                    // Box List
                    if (aMoovBoxEntry != null)
                    {
                        aMoovBox.mList.AddLast(aMoovBoxEntry);
                    }
                }
            }

            // Returns the bytes consumed relative to offset, which falls short of aDataLen when
            // the loop stopped at a bad header.
            return bytesRead - offset;
        }

        #endregion

        #region Free Functions

        public static void FreeMoovBox(MoovBox aMoovBox)
        {
        }

        #endregion

        #region Print Functions

        // Printing
        /*
         *  NAME: Moov::PrintMoovBox
         *  DESC: Display a moov box.
         *  PARM: aMoovBox     [IN]    MoovBox*     Box to display
         *
         */
        public static void PrintMoovBox(MoovBox aMoovBox)
        {
            LinkedListNode<TrakBox> aTrackNode = null;
            TrakBox aTrackBox = null;

            LinkedListNode<MoovListEntry> aBoxNode = null;
            MoovListEntry aMoovBoxEntry = null;

            // With no tracks the method returns before printing anything, so mList entries are
            // printed only when at least one track exists.
            if (aMoovBox.mTracks.Count == 0)
                return;

            aTrackNode = aMoovBox.mTracks.First;
            while (aTrackNode != null)
            {
                aTrackBox = aTrackNode.Value;
                Box.PrintBoxHeader(aTrackBox.mBoxHeader);
                Trak.PrintTrakBox(aTrackBox);
                aTrackNode = aTrackNode.Next;
            }

            if (aMoovBox.mList.Count == 0)
                return;

            aBoxNode = aMoovBox.mList.First;
            while (aBoxNode != null)
            {
                aMoovBoxEntry = aBoxNode.Value;

                // ParseMoovBox only creates mvhd, mvex and udta entries; each listed type prints
                // through its own header field, and an entry of any unlisted type prints nothing.
                if (aMoovBoxEntry.mType == eBoxType.kMvhd)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mMvhdBox.mFullBox.mBoxHeader);
                }
                else if (aMoovBoxEntry.mType == eBoxType.kMvex)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mMvexBox.mBoxHeader);
                }
                else if (aMoovBoxEntry.mType == eBoxType.kIpmc)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mIpmcBox.mFullBox.mBoxHeader);
                }
                else if (aMoovBoxEntry.mType == eBoxType.kMfhd)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mMfhdBox.mFullBox.mBoxHeader);
                }
                else if (aMoovBoxEntry.mType == eBoxType.kTraf)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mTrafBox.mBoxHeader);
                }
                else if (aMoovBoxEntry.mType == eBoxType.kTfra)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mTfraBox.mFullBox.mBoxHeader);
                }
                else if (aMoovBoxEntry.mType == eBoxType.kMfro)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mMfroBox.mFullBox.mBoxHeader);
                }
                else if (aMoovBoxEntry.mType == eBoxType.kUdta)
                {
                    Box.PrintBoxHeader(aMoovBoxEntry.mUdtaBox.mBoxHeader);
                }

                aBoxNode = aBoxNode.Next;
            }
        }
        #endregion

        #region Get Functions

        // Functions for getting at data.
        public static TrakBox GetTrakBox(MoovBox aMoovBox, uint aTrackId)
        {
            // A null aMoovBox returns null; otherwise every track visited before a match must have
            // mTkhdBox set, because its mTrackId is read.
            if (aMoovBox != null)
            {
                if (aMoovBox.mTracks.Count == 0)
                    return null;

                LinkedListNode<TrakBox> aTrackNode = null;

                aTrackNode = aMoovBox.mTracks.First;
                while (aTrackNode != null)
                {
                    if (aTrackId == aTrackNode.Value.mTkhdBox.mTrackId)
                    {
                        // The first track with a matching id wins, so a duplicate id hides any
                        // later track that carries it.
                        return aTrackNode.Value;
                    }

                    aTrackNode = aTrackNode.Next;
                }
            }

            return null;
        }

        public static TrakBox GetTrakBoxFromIndex(MoovBox aMoovBox, uint aTrackIndex)
        {
            // The index is range-checked against the list count up front, so the walk always
            // reaches it; index 2, for example, returns the third track that ParseMoovBox
            // appended, in file order.
            if (aMoovBox != null && aTrackIndex < (uint)aMoovBox.mTracks.Count)
            {
                LinkedListNode<TrakBox> aTrackNode = null;
                int index = 0;

                aTrackNode = aMoovBox.mTracks.First;
                while (aTrackNode != null)
                {
                    if(aTrackIndex < index)
                    {
                        // Did not find track
                        break;
                    }
                    
                    if(index == (int)aTrackIndex)
                    {
                        return aTrackNode.Value;
                    }

                    aTrackNode = aTrackNode.Next;
                    index++;
                }
            }

            return null;
        }

        public static MvhdBox GetMvhdBox(MoovBox aMoovBox)
        {
            LinkedListNode<MoovListEntry> aBoxNode = null;
            MoovListEntry aMoovBoxEntry = null;


            // Unlike the track lookups, aMoovBox must not be null here, because mList is read
            // without a check; the first mvhd entry found is returned.
            if (aMoovBox.mList.Count == 0)
                return null;

            aBoxNode = aMoovBox.mList.First;
            while (aBoxNode != null)
            {
                aMoovBoxEntry = aBoxNode.Value;
                if (eBoxType.kMvhd == aMoovBoxEntry.mType)
                {
                    return aMoovBoxEntry.mMvhdBox;
                }

                aBoxNode = aBoxNode.Next;
            }


            return null;
        }

        public static MvexBox GetMvexBox(MoovBox aMoovBox)
        {
            LinkedListNode<MoovListEntry> aBoxNode = null;
            MoovListEntry aMoovBoxEntry = null;


            // Same first-match search as GetMvhdBox, keyed on kMvex; returns null when the list is
            // empty or holds no mvex entry.
            if (aMoovBox.mList.Count == 0)
                return null;

            aBoxNode = aMoovBox.mList.First;
            while (aBoxNode != null)
            {
                aMoovBoxEntry = aBoxNode.Value;
                if (eBoxType.kMvex == aMoovBoxEntry.mType)
                {
                    return aMoovBoxEntry.mMvexBox;
                }

                aBoxNode = aBoxNode.Next;
            }

            return null;
        }

        #endregion
    }
}
