/*
 * Answers per-sample questions about a track from the child boxes of its sample table. It finds
 * child boxes by type, maps a one-based sample number to its chunk and byte offset through stsc,
 * stco and stsz, takes decode time and duration from stts, and classifies the codec of a sample
 * description. The lookups build on each other: MK_STBL_OffsetFromSample calls the stsc mapping,
 * then the chunk offset, then sums sample sizes. Sample and chunk numbers are one-based
 * throughout, and 0 stands for not found or invalid. Nothing is cached, so every call walks the
 * linked lists again.
 */
using System;
using System.Collections.Generic;
using ElvaZo;

namespace ContainerParser
{
    public class Stbl
    {
        /// <summary>
        /// Walks the box list in order and returns the first non-null entry whose mType equals
        /// aType, or null when no entry matches; this is how the getters below turn a missing child
        /// box into null.
        /// </summary>
        public static StblListEntry MK_STBL_FindBox(StblBox aStblBox, eBoxType aType)
        {
            LinkedListNode<StblListEntry> node = null;
            StblListEntry entry = null;

            if (aStblBox.mList.Count == 0) return null;

            if (aStblBox != null)
            {
                node = aStblBox.mList.First;
                for (; node != null; node = node.Next)
                {
                    StblListEntry Entry = node.Value;
                    entry = Entry;
                    if (Entry != null && aType == entry.mType)
                        return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Each stsc entry starts a run of chunks that ends where the next entry's mFirstChunk
        /// begins, so the loop adds every whole run before aChunk and then the part of the run that
        /// holds it. With entries (first chunk 1, 3 samples) and (3, 2) and aChunk 4: first starts
        /// at 1, the first run adds (3-1)*3 = 6 to give 7, the last entry adds (4-3)*2 = 2, so
        /// chunk 4 begins at sample 9. An empty table gives 0.
        /// </summary>
        public static uint MK_STBL_FirstSampleInChunk(StscBox aStscBox, uint aChunk)
        {
            LinkedListNode<StscEntry> node = null;
            StscEntry current = null;
            LinkedListNode<StscEntry> nextNode = null;
            StscEntry next = null;
            uint first = 1;

            if (aStscBox.mList.Count == 0)
                return 0;

            node = aStscBox.mList.First;
            for (; node != null; node = node.Next)
            {
                current = node.Value;
                if ((nextNode = node.Next) != null)
                {
                    next = nextNode.Value;
                    // aChunk lies inside the current run, so only the chunks before it in that run
                    // are counted.
                    if (aChunk < next.mFirstChunk)
                    {
                        first += (aChunk - current.mFirstChunk) * current.mSamplesPerChunk;
                        break;
                    }

                    first += (next.mFirstChunk - current.mFirstChunk) * current.mSamplesPerChunk;
                    continue;
                }
                else
                {
                    // The last entry's run has no end, so every chunk from its mFirstChunk up to
                    // aChunk belongs to it.
                    first += (aChunk - current.mFirstChunk) * current.mSamplesPerChunk;
                    break;
                }
            }

            return first;
        }

        /// <summary>
        /// Works as the inverse of MK_STBL_FirstSampleInChunk: it finds the run that holds
        /// one-based aSample, then splits the distance from that run's first sample into a chunk
        /// number and a zero-based position within the chunk. Both outputs stay unchanged for an
        /// empty table or aSample 0. With one entry (first chunk 1, 3 per chunk) and aSample 5:
        /// first stays 1, aChunk = 1 + 4/3 = 2 and aIndex = 4%3 = 1, which is the second sample of
        /// chunk 2.
        /// </summary>
        public static void MK_STBL_SampleToChunkAndIndex(StscBox aStscBox, uint aSample, ref uint aChunk, ref uint aIndex)
        {
            LinkedListNode<StscEntry> node = null;
            StscEntry current = null;
            LinkedListNode<StscEntry> nextNode = null;
            StscEntry next = null;
            uint i = 0;
            uint first = 1;

            if (aStscBox.mList.Count == 0) return;

            if (aSample == 0 || aStscBox == null) return;

            node = aStscBox.mList.First;
            for (; node != null; node = node.Next)
            {
                current = node.Value;
                nextNode = node.Next;
                if (nextNode != null)
                {
                    next = nextNode.Value;
                    // i is the sample count of the current run, which is known only from where the
                    // next entry begins.
                    i = (next.mFirstChunk - current.mFirstChunk) * current.mSamplesPerChunk;
                }
                else
                {
                    // The last entry takes every remaining sample, so the search ends here with
                    // first at that run's starting sample.
                    i = 0;
                    break;
                }

                if (aSample >= first && aSample < first + i)
                {
                    break;
                }
                else
                {
                    first += i;
                    continue;
                }
            }

            aChunk = current.mFirstChunk + (aSample - first) / current.mSamplesPerChunk;
            aIndex = (aSample - first) % current.mSamplesPerChunk;
        }

        /// <summary>
        /// stco offsets are stored zero-based while chunks are numbered from 1, hence aChunk - 1;
        /// chunk 0 or a chunk past mEntryCount gives 0.
        /// </summary>
        public static uint MK_STBL_ChunkOffset(StcoBox aStcoBox, uint aChunk)
        {
            if (aChunk == 0 || aStcoBox.mEntryCount < aChunk) return 0;
            return aStcoBox.mChunkOffsets[aChunk - 1];
        }

        /// <summary>
        /// A nonzero mSampleSize means every sample has that size, and the per-sample table is not
        /// read. Otherwise aIndex is a one-based sample number into mSamplesSizes, and 0 or a
        /// number past mSampleCount gives 0.
        /// </summary>
        public static uint MK_STBL_SampleSize(StszBox aStszBox, uint aIndex)
        {
            if (aStszBox.mSampleSize != 0) return aStszBox.mSampleSize;

            if (aIndex != 0 && aStszBox.mSampleCount >= aIndex)
                return aStszBox.mSamplesSizes[aIndex - 1];

            return 0;
        }

        /// <summary>
        /// Scans the chunk offsets in order and returns i + 1, the one-based number of the first
        /// chunk whose offset is greater than aOffset. With offsets 100, 500, 900 and aOffset 600
        /// the result is 3. It returns 0 when stco is missing or no offset exceeds aOffset.
        /// </summary>
        public static uint MK_STBL_ChunkFromOffset(StblBox aStblBox, uint aOffset)
        {
            StcoBox stcoBox = null;
            uint i = 0;
            if ((stcoBox = MK_STBL_GetSTCOBox(aStblBox)) != null)
            {
                for (i = 0; i < stcoBox.mEntryCount; ++i)
                {
                    if (aOffset < stcoBox.mChunkOffsets[i])
                    {
                        return i += 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The offset is the start of the sample's chunk plus the sizes of the samples before it in
        /// that chunk. aSample - index is the chunk's first sample, so the loop adds exactly index
        /// sizes; in the example above, sample 5 gives chunk 2's offset plus the size of sample 4.
        /// Returns 0 when stsc, stco or stsz is missing.
        /// </summary>
        public static uint MK_STBL_OffsetFromSample(StblBox aStblBox, uint aSample)
        {
            uint offset = 0, chunk = 0, index = 0, i = 0;
            StscBox stscBox = null;
            StcoBox stcoBox = null;
            StszBox stszBox = null;

            if ((stscBox = MK_STBL_GetSTSCBox(aStblBox)) != null)
                if ((stcoBox = MK_STBL_GetSTCOBox(aStblBox)) != null)
                    if ((stszBox = MK_STBL_GetSTSZBox(aStblBox)) != null)
                    {
                        MK_STBL_SampleToChunkAndIndex(stscBox, aSample, ref chunk, ref index);
                        offset = MK_STBL_ChunkOffset(stcoBox, chunk);

                        for (i = aSample - index; i < aSample; ++i)
                        {
                            offset += MK_STBL_SampleSize(stszBox, i);
                        }
                    }

            return offset;
        }

        /// <summary>
        /// Returns mSampleOffset of the entry at zero-based position aSampleIndex in mSampleArray,
        /// counting entries one by one; past the end it returns 0.
        /// </summary>
        public static uint MK_STBL_CompositionOffset(CttsBox aCttsBox, uint aSampleIndex)
        {
            uint sampleIndex = 0;
            foreach (CttsEntry entry in aCttsBox.mSampleArray)
            {
                if (sampleIndex == aSampleIndex)
                    return entry.mSampleOffset;
                ++sampleIndex;
            }
            return 0;
        }

        /// <summary>
        /// Gives the decode time of one-based aSample in media time-scale units: the full duration
        /// of every stts run before it plus the deltas of the samples ahead of it in its own run.
        /// With runs (3 samples, delta 10) and (2, 20), sample 5 gets 3*10 = 30 and then (5-3-1)*20
        /// = 20, which makes 50, while sample 1 gets 0. Sample 0, a missing or empty stts, or a
        /// sample past all runs gives 0.
        /// </summary>
        public static long MK_STBL_SampleTime(StblBox aStblBox, uint aSample)
        {
            long time = 0;
            SttsBox sttsBox = null;
            LinkedListNode<SttsEntry> node = null;
            SttsEntry entry = null;
            uint total = 0;
            if (aSample > 0)
            {
                if ((sttsBox = MK_STBL_GetSTTSBox(aStblBox)) != null)
                {
                    if (sttsBox.mList.Count == 0) return 0;

                    node = sttsBox.mList.First;
                    for (; node != null; node = node.Next)
                    {
                        entry = node.Value;
                        if (aSample <= total + entry.mSampleCount)
                        {
                            time += (aSample - total - 1) * entry.mSampleDelta;
                            total += entry.mSampleCount;
                            return time;
                        }
                        else
                        {
                            total += entry.mSampleCount;
                            time += entry.mSampleCount * entry.mSampleDelta;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the delta of the stts run that contains one-based aSample, found by the same
        /// running count as MK_STBL_SampleTime; sample 0, a missing stts or a sample past all runs
        /// gives 0.
        /// </summary>
        public static long MK_STBL_SampleDuration(StblBox aStblBox, uint aSample)
        {
            SttsBox sttsBox = null;
            LinkedListNode<SttsEntry> node = null;
            SttsEntry entry = null;
            uint total = 0;

            if (aSample > 0)
            {
                if ((sttsBox = MK_STBL_GetSTTSBox(aStblBox)) != null)
                {
                    node = sttsBox.mList.First;
                    for (; node != null; node = node.Next)
                    {
                        entry = node.Value;
                        if (aSample <= total + entry.mSampleCount)
                        {
                            return entry.mSampleDelta;
                        }
                        total += entry.mSampleCount;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The coding name is the four-character type in the box header of the sample entry that
        /// matches the description's handler type. A null aListEntry returns MK_S_OK and leaves
        /// aFourCC unchanged; an unknown handler type sets it to 0 and returns MK_E_FAIL.
        /// </summary>
        public static int MK_STBL_GetCodingName(StsdListEntry aListEntry, ref uint aFourCC)
        {
            if (aListEntry != null)
            {
                if (eHandlerType.kVideo == aListEntry.mType)
                {
                    aFourCC = aListEntry.mVisualSampleEntry.mSampleEntry.mBoxHeader.mType;
                }
                else if (eHandlerType.kAudio == aListEntry.mType)
                {
                    aFourCC = aListEntry.mAudioSampleEntry.mSampleEntry.mBoxHeader.mType;
                }
                else if (eHandlerType.kHint == aListEntry.mType)
                {
                    aFourCC = aListEntry.mHintSampleEntry.mSampleEntry.mBoxHeader.mType;
                }
                else
                {
                    aFourCC = 0;
                    MKType.MK_ASSERT(false);
                    return MKResult.MK_E_FAIL;
                }
            }
            return MKResult.MK_S_OK;
        }

        /// <summary>
        /// Each getter from here finds its child box by type through MK_STBL_FindBox and returns
        /// that entry's matching typed field, or null when the box is absent.
        /// </summary>
        public static StsdBox MK_STBL_GetSTSDBox(StblBox aStblBox)
        {
            StblListEntry listEntry = MK_STBL_FindBox(aStblBox, eBoxType.kStsd);
            if (listEntry == null) return null;
            return listEntry.mStsdBox;
        }

        public static StssBox MK_STBL_GetSTSSBox(StblBox aStblBox)
        {
            StblListEntry listEntry = MK_STBL_FindBox(aStblBox, eBoxType.kStss);
            if (listEntry == null) return null;
            return listEntry.mStssBox;
        }

        public static StscBox MK_STBL_GetSTSCBox(StblBox aStblBox)
        {
            StblListEntry listEntry = MK_STBL_FindBox(aStblBox, eBoxType.kStsc);
            if (listEntry == null) return null;
            return listEntry.mStscBox;
        }

        public static StcoBox MK_STBL_GetSTCOBox(StblBox aStblBox)
        {
            StblListEntry listEntry = MK_STBL_FindBox(aStblBox, eBoxType.kStco);
            if (listEntry == null) return null;
            return listEntry.mStcoBox;
        }

        public static StszBox MK_STBL_GetSTSZBox(StblBox aStblBox)
        {
            StblListEntry listEntry = MK_STBL_FindBox(aStblBox, eBoxType.kStsz);
            if (listEntry == null) return null;
            return listEntry.mStszBox;
        }

        public static SttsBox MK_STBL_GetSTTSBox(StblBox aStblBox)
        {
            StblListEntry listEntry = MK_STBL_FindBox(aStblBox, eBoxType.kStts);
            if (listEntry == null) return null;
            return listEntry.mSttsBox;
        }

        public static CttsBox MK_STBL_GetCTTSBox(StblBox aStblBox)
        {
            StblListEntry listEntry = MK_STBL_FindBox(aStblBox, eBoxType.kCtts);
            if (listEntry == null) return null;
            return listEntry.mCttsBox;
        }

        /// <summary>
        /// A description counts as H.264 only when its coding name equals Constants.AVC1 and its
        /// handler is video; the MP4V and MP4A checks below follow the same pattern with their own
        /// code and handler.
        /// </summary>
        public static Boolean MK_STBL_IsH264(StsdListEntry aEntry)
        {
            uint fourCC = 0;
            if (MKResult.MK_OK(MK_STBL_GetCodingName(aEntry, ref fourCC)) && fourCC == Constants.AVC1 && eHandlerType.kVideo == aEntry.mType)
                return MKResult.MK_TRUE;

            return MKResult.MK_FALSE;
        }

        public static Boolean MK_STBL_IsMP4V(StsdListEntry aEntry)
        {
            uint fourCC = 0;
            if (MKResult.MK_OK(MK_STBL_GetCodingName(aEntry, ref fourCC)) && fourCC == Constants.MP4V && eHandlerType.kVideo == aEntry.mType)
                return MKResult.MK_TRUE;

            return MKResult.MK_FALSE;
        }

        public static Boolean MK_STBL_IsMP4A(StsdListEntry aEntry)
        {
            uint fourCC = 0;
            if (MKResult.MK_OK(MK_STBL_GetCodingName(aEntry, ref fourCC)) && fourCC == Constants.MP4A && eHandlerType.kAudio == aEntry.mType)
                return MKResult.MK_TRUE;

            return MKResult.MK_FALSE;
        }

        /// <summary>
        /// Without an stss box every sample counts as a sync sample. Otherwise aIndex must appear
        /// in mSampleNumber, and an empty list or an aIndex above the last stored number gives
        /// false before any walk.
        /// </summary>
        public static Boolean MK_STBL_IsSyncSample(StblBox aStblBox, uint aIndex)
        {
            StssBox stssBox = MK_STBL_GetSTSSBox(aStblBox);
            if (stssBox == null) return MKResult.MK_TRUE;

            if (stssBox.mSampleNumber.Count == 0 || stssBox.mSampleNumber.Last.Value < aIndex) return MKResult.MK_FALSE;

            LinkedListNode<uint> first = null;
            first = stssBox.mSampleNumber.First;
            // The walk stops at the first number not below aIndex; because the last number was
            // already checked to be at least aIndex, it always stops before the end of the list.
            for (; first.Value < aIndex; first = first.Next) ;
            if (first.Value == aIndex) return MKResult.MK_TRUE;

            return MKResult.MK_FALSE;
        }
    }
}
