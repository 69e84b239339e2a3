/*
 * Parses ISO base media file format boxes from a byte array into box objects supplied by the
 * caller, with one static method per box type. Every Parse method takes the absolute offset where
 * a box's content starts (just after its header) and the content length. It reads big-endian
 * fields through Endian and returns the number of bytes it consumed, which the caller adds to its
 * own running offset; most methods end by asserting that this count equals the given length.
 * Container parsers loop: ParseBoxHeader reads each child header, the child type selects a parser,
 * the child's content length is its mSize minus the header length, and unknown children are
 * skipped. CheckEntryCount guards the table-style boxes by throwing before a count that cannot fit
 * is allocated or read.
 */
using System;
using System.Collections.Generic;
using ElvaZo;
using MKCommon;

namespace ContainerParser
{
    /// <summary>
    /// The class holds no per-box state of its own: all results are written into the box objects
    /// passed in, and its only fields are four constant descriptor tags.
    /// </summary>
    public class Box
    {
        #region << File Type Box >>
		/// <summary>
		/// Reads the major brand and minor version, then treats every remaining whole 4-byte word
		/// as a compatible brand. Example: aDataLen 20 gives (20 - 8) / 4 = 3 brands and a return
		/// of 20. Unlike most boxes here, ftyp has no version and flags prefix, so ParseFullBox is
		/// not called.
		/// </summary>
		public static UInt32 ParseFtypeBox(FtypBox aFtypBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lNumAlloc = 0;
			UInt32 i = 0;
			
			aFtypBox.major_brand = Endian.MK_LdB_U32(aData, lOffset);
			lOffset += 4;

			aFtypBox.minor_version = Endian.MK_LdB_U32(aData, lOffset);
			lOffset += 4;
			
			// lOffset - aOffset is the 8 bytes already read, so the division counts the brands
			// that fit in what is left; integer division drops any trailing partial word.
			lNumAlloc = ( aDataLen - ( lOffset - aOffset ) ) / 4;
			// A fresh list replaces any earlier one, so parsing twice into the same object keeps
			// only the second result.
			aFtypBox.mCompatibleBrands = new System.Collections.Generic.LinkedList<UInt32>();

			for( i = 0; i < lNumAlloc; ++i )
			{
				aFtypBox.mCompatibleBrands.AddLast( Endian.MK_LdB_U32( aData, lOffset ) );
				lOffset += 4;
			}

			// Turns the absolute position back into a count of bytes consumed, which is the value
			// every parser returns.
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
		}

		/// <summary>
		/// Empties the brand list in place; mCompatibleBrands must already have been created by
		/// ParseFtypeBox, or Clear is called on null and throws.
		/// </summary>
		public static void FreeFtypBox(FtypBox aFtypBox)
		{
			aFtypBox.mCompatibleBrands.Clear();
		}
		#endregion

        #region << Progressive Download Information Box >>
       /// <summary>
       /// After the 4-byte version and flags, reads pairs of 32-bit values (rate, then initial
       /// delay) until the content is used up, and appends each pair to a new mList. Example:
       /// aDataLen 20 holds 4 + 2 * 8 bytes and yields two entries.
       /// </summary>
       public static UInt32 ParsePdinBox(PdinBox aPdinBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			PdinListEntry lTEntry = null;

			//FullBox
			lOffset += Box.ParseFullBox(aPdinBox.mFullBox, aData, lOffset);
			aPdinBox.mList = new LinkedList<PdinListEntry>();
			while( (lOffset - aOffset ) < aDataLen )
			{
				lTEntry = new PdinListEntry();
				lTEntry.mRate = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;

				lTEntry.mInitialDelay = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
                aPdinBox.mList.AddLast(lTEntry);
            }

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
		}

		/// <summary>
		/// Clears the entry list in place; ParsePdinBox must have created mList first.
		/// </summary>
		public static void FreePdinBox(PdinBox aPdinBox)
		{
            aPdinBox.mList.Clear();
        }
        #endregion

        #region << Track Header Box >>
        /// <summary>
        /// Version 1 stores creation time, modification time and duration as 64-bit values, and any
        /// other version stores them as 32-bit values; everything after the duration has the same
        /// layout in both. With the 4-byte version and flags, a version 0 box is 4 + 20 + 60 = 84
        /// bytes and a version 1 box is 4 + 32 + 60 = 96, which is the length the closing assert
        /// expects.
        /// </summary>
        public static UInt32 ParseTkhdBox(TkhdBox aTkhdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			byte i = 0;
			
			//full box
			lOffset += Box.ParseFullBox(aTkhdBox.mFullBox, aData, lOffset);	

			// Any version other than 1, including 0, takes the 32-bit branch.
			if (1 == aTkhdBox.mFullBox.mVersion)
			{
				aTkhdBox.mCreationTime = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;
				
				aTkhdBox.mModificationTime = Endian.MK_LdB_U64( aData, lOffset );	
				lOffset += 8;

				aTkhdBox.mTrackId = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
			
				// Skips the 4 reserved bytes between the track id and the duration.
				lOffset += 4;

				aTkhdBox.mDuration = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;
			}
			else
			{
				aTkhdBox.mCreationTime = Endian.MK_LdB_U32( aData, lOffset );	
				lOffset += 4;

				aTkhdBox.mModificationTime = Endian.MK_LdB_U32( aData, lOffset );	
				lOffset += 4;

				aTkhdBox.mTrackId = Endian.MK_LdB_U32( aData, lOffset );	
				lOffset += 4;
			
				// The same 4 reserved bytes as in the version 1 branch.
				lOffset += 4;

				aTkhdBox.mDuration = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
			}
			
			// Skips the 8 reserved bytes that follow the duration in both versions.
			lOffset += 8;
			
			aTkhdBox.mLayer = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			aTkhdBox.mAlternateGroup = Endian.MK_LdB_U16( aData, lOffset );	
			lOffset += 2;

			// Volume is kept as the raw 16-bit word, with no fixed-point conversion.
			aTkhdBox.mVolume = Endian.MK_LdB_U16( aData, lOffset );	
			lOffset += 2;

			// Skips the 2 reserved bytes after the volume.
			lOffset += 2;

			// The nine matrix words are stored unconverted; mMatrix is indexed directly, so it
			// must already hold at least nine elements.
			for( i = 0; i < 9; ++i )
			{
				aTkhdBox.mMatrix[i] = Endian.MK_LdB_U32( aData, lOffset );	
				lOffset += 4;
			}
			
			// Width and height are stored as raw 32-bit words, without splitting them into integer
			// and fraction parts.
			aTkhdBox.mWidth = Endian.MK_LdB_U32( aData, lOffset );	
			lOffset += 4;

			aTkhdBox.mHeight = Endian.MK_LdB_U32( aData, lOffset );	
			lOffset += 4;
				
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}
        #endregion

        #region << Track Reference Box >>

        /// <summary>
        /// Walks the child boxes of a track reference box. A hint or cdsc child is parsed into a
        /// new TrefTypeBox that replaces aTrefBox.mTrefTypeBox, so when several such children occur
        /// only the last one is kept. Any other child is skipped by its declared size.
        /// </summary>
        public static UInt32 ParseTrefBox(TrefBox aTrefBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lHeaderLen = 0;
			BoxHeader lBoxHeader = new BoxHeader();
			
            // The loop ends once the consumed bytes reach aDataLen; each pass advances by one
            // child's header plus its content.
            while(lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				// The length passed is what remains of this box, so ParseBoxHeader refuses a
				// header that would run past the parent.
				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - (lOffset - aOffset));
				lOffset += lHeaderLen;

				if( lBoxHeader.mType == Constants.HINT || lBoxHeader.mType == Constants.CDSC )
				{
					aTrefBox.mTrefTypeBox = new TrefTypeBox();
					aTrefBox.mTrefTypeBox.mBoxHeader = lBoxHeader;
					
					// The child's content length is its declared size minus the header just read.
					// Example: a 20-byte child with an 8-byte header passes 12, which is three
					// track ids.
					lOffset += ParseTrefTypeBox( aTrefBox.mTrefTypeBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else
				{
					// Unknown children are skipped whole: the header is already consumed, so only
					// mSize - lHeaderLen more bytes are added.
					lOffset += lBoxHeader.mSize - lHeaderLen;
					Box.PrintBoxHeader( lBoxHeader );
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeTrefBox( TrefBox aTrefBox )
		{
            
        }
        #endregion

        #region << Edit Box >>

        /// <summary>
        /// Looks for an elst child inside an edit box. As in the other containers, a later elst
        /// replaces an earlier one, and every other child is skipped by its size.
        /// </summary>
        public static UInt32 ParseEdtsBox( EdtsBox aEdtsBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen )
		{
			BoxHeader lBoxHeader = new BoxHeader();
			UInt32 lHeaderLen = 0;
			UInt32 lOffset = aOffset;

            while(lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - (lOffset - aOffset));
				lOffset += lHeaderLen;
				
				if( lBoxHeader.mType == Constants.ELSTBOX )
				{
					aEdtsBox.mElstBox = new ElstBox();
					// ParseElstBox writes version and flags into aElstBox.mFullBox, so the FullBox
					// must exist and carry the child header before the call.
					aEdtsBox.mElstBox.mFullBox = new FullBox();
					aEdtsBox.mElstBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseElstBox( aEdtsBox.mElstBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else
				{
					lOffset += lBoxHeader.mSize - lHeaderLen;
					Box.PrintBoxHeader( lBoxHeader );
                }
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeEdtsBox( EdtsBox aEdtsBox )
		{
            
        }
        #endregion

        #region << Edit List Box >>

        /// <summary>
        /// Reads an entry count, then that many edit entries. In version 1 an entry is 20 bytes
        /// (64-bit duration, signed 64-bit media time); otherwise it is 12 bytes (32-bit duration,
        /// signed 32-bit media time). Both end with a 16-bit rate integer and a 16-bit rate
        /// fraction. Example: version 0 with 2 entries needs 4 + 4 + 2 * 12 = 32 bytes.
        /// </summary>
        public static UInt32 ParseElstBox( ElstBox aElstBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen )
		{
			UInt32 lOffset = aOffset;
			UInt32 lAllocLen = 0;
			UInt32 i = 0;
			ElstListEntry lElstListEntry = null;
				
			//FullBox
			lOffset += Box.ParseFullBox( aElstBox.mFullBox, aData, lOffset );

			aElstBox.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );	
			lOffset += 4;
			
			// Throws before the list is built if count times entry size exceeds what remains of
			// the box or of aData, so a corrupt count cannot drive the loop past the buffer.
			CheckEntryCount( aElstBox.mEntryCount, ( 1 == aElstBox.mFullBox.mVersion ) ? 20u : 12u, aData, aOffset, lOffset, aDataLen );
			aElstBox.mList = new LinkedList<ElstListEntry>();

			for( i = 0; i < aElstBox.mEntryCount; ++i )
			{
				lElstListEntry = new ElstListEntry();

				if( 1 == aElstBox.mFullBox.mVersion )
				{
					lElstListEntry.mSegmentDuration = Endian.MK_LdB_U64( aData, lOffset );
					lOffset += 8;

					// Media time is read as signed, so a negative stored value stays negative in
					// mMediaTime.
					lElstListEntry.mMediaTime = Endian.MK_LdB_S64( aData, lOffset );
					lOffset += 8;
				}
				else
				{
					lElstListEntry.mSegmentDuration = Endian.MK_LdB_U32( aData, lOffset );
					lOffset += 4;

					lElstListEntry.mMediaTime = Endian.MK_LdB_S32( aData, lOffset );
					lOffset += 4;
				}

				lElstListEntry.mMediaRateInteger = Endian.MK_LdB_U16( aData, lOffset );
				lOffset += 2;

				lElstListEntry.mMediaRateFraction = Endian.MK_LdB_U16( aData, lOffset );
				lOffset += 2;

				aElstBox.mList.AddLast( lElstListEntry );
			}
				
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeElstBox( ElstBox aElstBox )
		{
            
        }
        #endregion

        #region << Media Box >>

        /// <summary>
        /// Dispatches the children of a media box. Each mdhd, hdlr or minf child gets a fresh
        /// object whose header is set before the matching parser runs; other children are skipped.
        /// A repeated child type overwrites the earlier result.
        /// </summary>
        public static UInt32 ParseMdiaBox( MdiaBox aMdiaBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lHeaderLen = 0;
			UInt32 lOffset = aOffset;
			BoxHeader lBoxHeader = new BoxHeader();
				
            while(lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - (lOffset - aOffset));
				lOffset += lHeaderLen;

				if( lBoxHeader.mType == Constants.MDHDBOX )
				{
					aMdiaBox.mMdhdBox = new MdhdBox();
					// The child parsers write version and flags into mFullBox, so the FullBox has
					// to exist and carry the header before the call.
					aMdiaBox.mMdhdBox.mFullBox = new FullBox();
					aMdiaBox.mMdhdBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseMdhdBox( aMdiaBox.mMdhdBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.HDLRBOX )
				{
					aMdiaBox.mHdlrBox = new HdlrBox();
					aMdiaBox.mHdlrBox.mFullBox = new FullBox();
					aMdiaBox.mHdlrBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseHdlrBox( aMdiaBox.mHdlrBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.MINFBOX )
				{
					aMdiaBox.mMinfBox = new MinfBox();
					aMdiaBox.mMinfBox.mBoxHeader = lBoxHeader;
					lOffset += ParseMinfBox( aMdiaBox.mMinfBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else
				{
					lOffset += lBoxHeader.mSize - lHeaderLen;
					Box.PrintBoxHeader( lBoxHeader );
                }
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeMdiaBox( MdiaBox aMdiaBox )
		{
            
        }

		/// <summary>
		/// Dereferences mdhd, hdlr and minf without null checks, so call it only on a media box
		/// whose parse found all three children.
		/// </summary>
		public static void PrintMdiaBox( MdiaBox aMdiaBox )
		{
			Box.PrintBoxHeader( aMdiaBox.mMdhdBox.mFullBox.mBoxHeader );
			Box.PrintBoxHeader( aMdiaBox.mHdlrBox.mFullBox.mBoxHeader );
			Box.PrintBoxHeader( aMdiaBox.mMinfBox.mBoxHeader );
			Box.PrintMinfBox( aMdiaBox.mMinfBox );
        }
        #endregion

        #region << Media Header Box >>

        /// <summary>
        /// Uses the same version split as the track header: 64-bit times and duration for version 1
        /// and 32-bit otherwise, with a 32-bit timescale in both. The expected content length is 4
        /// + 16 + 4 = 24 bytes for version 0 and 4 + 28 + 4 = 36 for version 1.
        /// </summary>
        public static UInt32 ParseMdhdBox( MdhdBox aMdhdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			byte i = 0;
				
			//full box
			lOffset += Box.ParseFullBox( aMdhdBox.mFullBox, aData, lOffset );

			if( 1 == aMdhdBox.mFullBox.mVersion )
			{
				aMdhdBox.mCreationTime = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;

				aMdhdBox.mModificationTime = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;
				
				aMdhdBox.mTimeScale = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				aMdhdBox.mDuration = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;
			}
			else
			{
				aMdhdBox.mCreationTime =  Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;

				aMdhdBox.mModificationTime = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;

				aMdhdBox.mTimeScale = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;

				aMdhdBox.mDuration = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
			}

			// The 16-bit language field is one pad bit followed by three 5-bit values; the pad bit
			// is asserted to be zero.
			i = ( byte )( ( aData[lOffset] >> 7 ) & 0x1 );
			MKType.MK_ASSERT( 0 == i );

			// Unpacks the three 5-bit values spread across the two bytes. Example: bytes 0x15 0xC7
			// give (0x15 >> 2) & 0x1f = 5, then ((0x15 & 3) << 3) | (0xC7 >> 5) = 8 | 6 = 14, then
			// 0xC7 & 0x1f = 7. The values are stored as read, with no character offset added, and
			// mLanguage must hold three elements.
			aMdhdBox.mLanguage[0] = ( byte )( ( aData[lOffset] >> 2 ) & 0x1f );
			aMdhdBox.mLanguage[1] =	( byte )( ( ( aData[lOffset] & 0x3 ) << 3 ) | ( ( aData[lOffset + 1] >> 5 ) & 0x7 ) );
			aMdhdBox.mLanguage[2] = ( byte )( aData[lOffset + 1] & 0x1f );
			lOffset += 2;

			aMdhdBox.mPreDefined = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		/// <summary>
		/// Reads the version byte and the 24-bit big-endian flags that open every full box, and
		/// always reports 4 bytes consumed. Example: bytes 01 00 00 03 give version 1 and flags 3.
		/// It takes no length, so the caller must make sure four bytes are present.
		/// </summary>
		public static UInt32 ParseFullBox( FullBox aFullBox, byte[] aData, UInt32 aOffset)
		{
			aFullBox.mVersion = aData[aOffset];
			aFullBox.mFlags = (UInt32)( (aData[aOffset + 1] << 16) | (aData[aOffset + 2 ] << 8) | aData[aOffset + 3] );

			return 4;
		}
        #endregion

        #region << Movie Header Box >>

        /// <summary>
        /// Version 1 uses 64-bit times and duration, and other versions use 32-bit ones. The fixed
        /// tail after them is 80 bytes: rate 4, volume 2, reserved 10, matrix 36, pre-defined 24
        /// and next track id 4. A version 0 box therefore totals 4 + 16 + 80 = 100 bytes, and a
        /// version 1 box totals 112.
        /// </summary>
        public static UInt32 ParseMvhdBox( MvhdBox aMvhdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			byte i = 0;
				
			//full box
			lOffset += Box.ParseFullBox( aMvhdBox.mFullBox, aData, lOffset ); 
			
			if( 1 == aMvhdBox.mFullBox.mVersion )
			{
				aMvhdBox.mCreationTime = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;

				aMvhdBox.mModificationTime = Endian.MK_LdB_U64( aData, lOffset ); 
				lOffset += 8;
				
				aMvhdBox.mTimeScale = Endian.MK_LdB_U32( aData, lOffset ); 
				lOffset += 4;

				aMvhdBox.mDuration = Endian.MK_LdB_U64( aData, lOffset ); 
				lOffset += 8;
			}
			else
			{
				aMvhdBox.mCreationTime =  Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;

				aMvhdBox.mModificationTime =  Endian.MK_LdB_U32( aData, lOffset ); 
				lOffset += 4;

				aMvhdBox.mTimeScale =  Endian.MK_LdB_U32( aData, lOffset ); 
				lOffset += 4;

				aMvhdBox.mDuration = Endian.MK_LdB_U32( aData, lOffset ); 
				lOffset += 4;
			}

			// Rate and volume are stored as raw words, with no fixed-point conversion.
			aMvhdBox.mRate = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			aMvhdBox.mVolume = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;
			
			// Skips the 10 reserved bytes between the volume and the matrix.
			lOffset += 10;
			
			for( i = 0; i < 9; ++i )
			{
				aMvhdBox.mMatrix[i] = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
			}

			// The six pre-defined words are kept in mPreDefined, which must hold at least six
			// elements.
			for( i = 0; i < 6; ++i )
			{
				aMvhdBox.mPreDefined[i] = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
			}

			aMvhdBox.mNextTrackId = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeMvhdBox( MvhdBox aMvhdBox )
		{
            
        }
        #endregion

        #region << Media Information Box >>

        /// <summary>
        /// Children are parsed in file order, and the media header child (vmhd, smhd, hmhd or nmhd)
        /// sets aMinfBox.mType. When the stbl child arrives, that type decides which handler
        /// constant is passed to ParseStblBox, and so how sample descriptions are read. If no media
        /// header has been seen before stbl, the sample table content is skipped and its list is
        /// left empty.
        /// </summary>
        public static UInt32 ParseMinfBox( MinfBox aMinfBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lHeaderLen = 0;
			BoxHeader lBoxHeader = new BoxHeader();

            while(lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - (lOffset - aOffset));
				lOffset += lHeaderLen;

				if( lBoxHeader.mType == Constants.HMHDBOX )
				{
					aMinfBox.mType = eBoxType.kHmhd;
					aMinfBox.mHmhdBox = new HmhdBox();
					aMinfBox.mHmhdBox.mFullBox = new FullBox();
					aMinfBox.mHmhdBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseHmhdBox( aMinfBox.mHmhdBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.DINFBOX )
				{
					aMinfBox.mDinfBox = new DinfBox();
					aMinfBox.mDinfBox.mBoxHeader = lBoxHeader;
					lOffset += ParseDinfBox( aMinfBox.mDinfBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.STBLBOX )
				{
					aMinfBox.mStblBox = new StblBox();
					aMinfBox.mStblBox.mBoxHeader = lBoxHeader;

					// Depends on mType having been set by an earlier sibling, so child order
					// matters. Example: an smhd followed by an stbl passes SOUN, and the sample
					// descriptions are read as audio entries.
					if( eBoxType.kVmhd == aMinfBox.mType )
					{
						lOffset += ParseStblBox( aMinfBox.mStblBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen, Constants.VIDE );
					}
					else if( eBoxType.kSmhd == aMinfBox.mType )
					{
						lOffset += ParseStblBox( aMinfBox.mStblBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen, Constants.SOUN );
					}
					else if( eBoxType.kHmhd == aMinfBox.mType )
					{
						lOffset += ParseStblBox( aMinfBox.mStblBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen, Constants.HINT );
					}
					else if( eBoxType.kNmhd == aMinfBox.mType )
					{
						// For nmhd, the NMHDBOX constant itself is passed as the handler type;
						// ParseStsdBox recognises it and skips the sample entries.
						lOffset += ParseStblBox( aMinfBox.mStblBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen, Constants.NMHDBOX );
					}
					else
					{
						// Giving the skipped table an empty list lets PrintStblBox walk mList
						// without meeting null.
						aMinfBox.mStblBox.mList = new LinkedList<StblListEntry>();
						lOffset += lBoxHeader.mSize - lHeaderLen;
					}
				}
				else if( lBoxHeader.mType == Constants.VMHDBOX )
				{
					aMinfBox.mType = eBoxType.kVmhd;
					aMinfBox.mVmhdBox = new VmhdBox();
					aMinfBox.mVmhdBox.mFullBox = new FullBox();
					aMinfBox.mVmhdBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseVmhdBox( aMinfBox.mVmhdBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.SMHDBOX )
				{
					aMinfBox.mType = eBoxType.kSmhd;
					aMinfBox.mSmhdBox = new SmhdBox();
					aMinfBox.mSmhdBox.mFullBox = new FullBox();
					aMinfBox.mSmhdBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseSmhdBox( aMinfBox.mSmhdBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.NMHDBOX )
				{
					aMinfBox.mType = eBoxType.kNmhd;
					aMinfBox.mNmhdBox = new NmhdBox();
					aMinfBox.mNmhdBox.mFullBox = new FullBox();
					aMinfBox.mNmhdBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseNmhdBox( aMinfBox.mNmhdBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else
				{
					lOffset += lBoxHeader.mSize - lHeaderLen;
					Box.PrintBoxHeader( lBoxHeader );
                }
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeMinfBox( MinfBox aMinfBox )
		{
            
        }

		/// <summary>
		/// Prints the media header picked by mType, then the dinf and stbl headers. mDinfBox and
		/// mStblBox are dereferenced unconditionally, so both children must have been parsed.
		/// </summary>
		public static void PrintMinfBox( MinfBox aMinfBox )
		{
			if( eBoxType.kVmhd == aMinfBox.mType )
			{
				Box.PrintBoxHeader( aMinfBox.mVmhdBox.mFullBox.mBoxHeader );
			}
			else if( eBoxType.kSmhd == aMinfBox.mType )
			{
				Box.PrintBoxHeader( aMinfBox.mSmhdBox.mFullBox.mBoxHeader );
			}
			else if( eBoxType.kHmhd == aMinfBox.mType )
			{
				Box.PrintBoxHeader( aMinfBox.mHmhdBox.mFullBox.mBoxHeader );
			}
			else if( eBoxType.kNmhd == aMinfBox.mType )
			{
				Box.PrintBoxHeader( aMinfBox.mNmhdBox.mFullBox.mBoxHeader );
			}

			Box.PrintBoxHeader( aMinfBox.mDinfBox.mBoxHeader );
			Box.PrintBoxHeader( aMinfBox.mStblBox.mBoxHeader );
			Box.PrintStblBox( aMinfBox.mStblBox );
		}
		#endregion

        #region << Track Reference Type Box >>

        /// <summary>
        /// Reads aDataLen / 4 track ids, each a 32-bit value, into a new list. Example: 12 bytes of
        /// content give three ids.
        /// </summary>
        public static UInt32 ParseTrefTypeBox( TrefTypeBox aTrefTypeBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			byte i;

			aTrefTypeBox.mTrackIds = new LinkedList<UInt32>();
			for( i = 0; i < ( aDataLen / 4 ); ++i )
			{
				aTrefTypeBox.mTrackIds.AddLast( Endian.MK_LdB_U32( aData, lOffset ) );
				lOffset += 4;
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeTrefTypeBox( TrefTypeBox aTrefTypeBox )
		{
            
        }
        #endregion

        #region << User Data Box >>
        
        /// <summary>
        /// Collects the hnti and hinf children of a user data box into aUdtaBox.mList, each tagged
        /// with its kind in mType. name children and any other type are skipped by their declared
        /// size and leave no entry. That is why the entry is set to null in those branches and only
        /// non-null entries are appended.
        /// </summary>
        public static UInt32 ParseUdtaBox( UdtaBox aUdtaBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			BoxHeader lBoxHeader = new BoxHeader();
			UdtaBoxListEntry lUdtaBoxListEntry = null;
			UInt32 lHeaderLen = 0;
			UInt32 lOffset = aOffset;

            aUdtaBox.mList = new LinkedList<UdtaBoxListEntry>();

            while(lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				lUdtaBoxListEntry = new UdtaBoxListEntry();

				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				lOffset += lHeaderLen;

				if( lBoxHeader.mType == Constants.HNTIBOX )
				{
					lUdtaBoxListEntry.mType = eBoxType.kHnti;
					lUdtaBoxListEntry.mHntiBox = new HntiBox();
					lUdtaBoxListEntry.mHntiBox.mBoxHeader = lBoxHeader;
					// The hnti parser receives only this child's content length, its mSize minus
					// the header.
					lOffset += Box.ParseHntiBox( lUdtaBoxListEntry.mHntiBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.NAME )
				{
					lUdtaBoxListEntry = null;
					Box.PrintBoxHeader( lBoxHeader );
					lOffset += lBoxHeader.mSize - lHeaderLen;
				}
				else if( lBoxHeader.mType == Constants.HINFBOX )
				{
					lUdtaBoxListEntry.mType = eBoxType.kHinf;
					lUdtaBoxListEntry.mHinfBox = new HinfBox();
					lUdtaBoxListEntry.mHinfBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseHinfBox( lUdtaBoxListEntry.mHinfBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else
				{
					lUdtaBoxListEntry = null;
					lOffset += lBoxHeader.mSize - lHeaderLen;
					Box.PrintBoxHeader( lBoxHeader );
				}

				if( lUdtaBoxListEntry != null )
				{
					aUdtaBox.mList.AddLast( lUdtaBoxListEntry );
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeUdtaBox( UdtaBox aUdtaBox )
		{
            
        }
        #endregion

        #region << Handler Reference Box >>

        /// <summary>
        /// After the version and flags come a pre-defined word, the handler type word and 12
        /// reserved bytes; the name then runs to the end of the box. Example: aDataLen 33 leaves 33
        /// - (4 + 4 + 4 + 12) = 9 bytes of name.
        /// </summary>
        public static UInt32 ParseHdlrBox( HdlrBox aHdlrBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lNameLen;

			//FullBox
			lOffset += Box.ParseFullBox( aHdlrBox.mFullBox, aData, lOffset );

			aHdlrBox.mPreDefined = Endian.MK_LdB_U32( aData, lOffset );	
			lOffset += 4;

			aHdlrBox.mHandlerType = Endian.MK_LdB_U32( aData, lOffset );	
			lOffset += 4;

			lOffset += 12;

			lNameLen = aDataLen - ( lOffset - aOffset );
			// Each byte is widened directly to a char, so bytes above 127 become the matching
			// Latin-1 code points and any terminating zero byte stays in the string.
			char[] name = new char[lNameLen];
			for( UInt32 i = 0; i < lNameLen; ++i )
			{
				name[i] = ( char )( aData[lOffset + i] );
			}
			aHdlrBox.mName = new string( name );

			// Advances to the end of the box; since lOffset has not moved since lNameLen was
			// computed, this adds exactly lNameLen.
			lOffset += aDataLen - ( lOffset - aOffset );

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeHdlrBox( HdlrBox aHdlrBox )
		{
            
        }
        #endregion

        #region <<hint information box>>

        /// <summary>
        /// Reads the statistic children of a hint information box. Each known child type maps to a
        /// leaf parser that reads one fixed-size value into a field of aHinfBox and returns that
        /// size: 8 for the 64-bit counters and 4 for the 32-bit ones. Unknown children are skipped
        /// by their size. One BoxHeader object is reused for every child, since only its type and
        /// size are used before the next header overwrites them.
        /// </summary>
        public static UInt32 ParseHinfBox( HinfBox aHinfBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			BoxHeader lBoxHeader = new BoxHeader();
			UInt32 lHeaderLen;
			UInt32 lOffset = aOffset;

            while(lOffset - aOffset < aDataLen)
			{
				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				lOffset += lHeaderLen;

				if( lBoxHeader.mType == Constants.TRPYBOX )
				{
					// The leaf parsers take the field by ref and write the value straight into
					// aHinfBox.
					lOffset += Box.ParseTrpyBox( ref aHinfBox.mTrpyBytesSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.NUMPBOX )
				{
					lOffset += Box.ParseNumpBox( ref aHinfBox.mNumpPacketsSent, aData, lOffset,aDataLen - (lOffset - aOffset) );
				}
				else if( lBoxHeader.mType == Constants.TPYLBOX )
				{
					lOffset += Box.ParseTpylBox( ref aHinfBox.mTpylBytesSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.TOTLBOX )
				{
					lOffset += Box.ParseTotlBox( ref aHinfBox.mTotlBytesSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );	
				}
				else if( lBoxHeader.mType == Constants.NPCKBOX )
				{
					lOffset += Box.ParseNpckBox( ref aHinfBox.mNpckPacketsSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.TPAYBOX )
				{
					lOffset += Box.ParseTpayBox( ref aHinfBox.mTpayBytesSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.MAXRBOX )
				{
					// maxr and payt are written into objects that aHinfBox already holds, so
					// mMaxrBox and mPaytBox must be allocated before this method runs.
					lOffset += Box.ParseMaxrBox( aHinfBox.mMaxrBox, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.DMEDBOX )
				{
					lOffset += Box.ParseDmedBoxf( ref aHinfBox.mDmedBytesSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.DIMMBOX )
				{
					lOffset += Box.ParseDimmBox( ref aHinfBox.mDimmBytesSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.DREPBOX )
				{
					lOffset += Box.ParseDrepBox( ref aHinfBox.mDrepBytesSent, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.TMINBOX )
				{
					lOffset += Box.ParseTminBox( ref aHinfBox.mTminTime, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.TMAXBOX )
				{
					lOffset += Box.ParseTmaxBox( ref aHinfBox.mTmaxTime, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.PMAXBOX )
				{
					lOffset += Box.ParsePmaxBox( ref aHinfBox.mPmaxBytes, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.DMAXBOX )
				{
					lOffset += Box.ParseDmaxBox( ref aHinfBox.mDmaxTime, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.PAYTBOX )
				{
					lOffset += Box.ParsePaytBox( aHinfBox.mPaytBox, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else
				{
					Box.PrintBoxHeader( lBoxHeader );
					lOffset += lBoxHeader.mSize - lHeaderLen;
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeHinfBox( HinfBox aHinfBox )
		{
            
        }
        #endregion

        #region << Data Information Box >>

        /// <summary>
        /// Expects only a dref child. Any other child is skipped by its size and then triggers a
        /// failing assert.
        /// </summary>
        public static UInt32 ParseDinfBox( DinfBox aDinfBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			BoxHeader lBoxHeader = new BoxHeader();
			UInt32 lHeaderLen;
			UInt32 lOffset = aOffset;

            while (lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - (lOffset-aOffset));
				lOffset += lHeaderLen;

				if( lBoxHeader.mType == Constants.DREFBOX )
				{
					// A new DrefBox and FullBox are created per dref child, so the last one found
					// is the one kept.
					aDinfBox.mDrefBox = new DrefBox();
					aDinfBox.mDrefBox.mFullBox = new FullBox();
					aDinfBox.mDrefBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseDrefBox( aDinfBox.mDrefBox, aData, lOffset, aDataLen - (lOffset - aOffset) );
				}
				else
				{
					Box.PrintBoxHeader( lBoxHeader );
					lOffset += lBoxHeader.mSize - lHeaderLen;
					MKType.MK_ASSERT( false );
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeDinfBox( DinfBox aDinfBox )
		{
            
        }
        #endregion

        #region << Sample Table >>

        /// <summary>
        /// Builds aStblBox.mList from the sample table's children in file order. Only stsd, stts,
        /// stsc, stsz, stco and stss are parsed; each becomes a StblListEntry tagged with its kind.
        /// Every other child, including ctts, stz2 and co64, is skipped and adds no entry.
        /// aHandlerType is passed only to the stsd parser, which uses it to choose how sample
        /// entries are read.
        /// </summary>
        public static UInt32 ParseStblBox( StblBox aStblBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen, UInt32 aHandlerType)
		{
			UInt32 lOffset = aOffset;
			StblListEntry lStblListEntry = null;
			UInt32 lHeaderLen;
			BoxHeader lBoxHeader = new BoxHeader();

			aStblBox.mList = new LinkedList<StblListEntry>();

            while(lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				lStblListEntry = new StblListEntry();
				lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				lOffset += lHeaderLen;

				if( lBoxHeader.mType == Constants.STSDBOX )
				{
					lStblListEntry.mType = eBoxType.kStsd;
					lStblListEntry.mStsdBox = new StsdBox();
					lStblListEntry.mStsdBox.mFullBox = new FullBox();
					lStblListEntry.mStsdBox.mFullBox.mBoxHeader = lBoxHeader;
					// The handler type derived from the media header selects the sample entry
					// layout inside stsd.
					lOffset += Box.ParseStsdBox( lStblListEntry.mStsdBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen, aHandlerType );
				}
				else if( lBoxHeader.mType == Constants.STTSBOX )
				{
					lStblListEntry.mType = eBoxType.kStts;
					lStblListEntry.mSttsBox = new SttsBox();
					lStblListEntry.mSttsBox.mFullBox = new FullBox();
					lStblListEntry.mSttsBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseSttsBox( lStblListEntry.mSttsBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.STSCBOX )
				{
					lStblListEntry.mType = eBoxType.kStsc;
					lStblListEntry.mStscBox = new StscBox();
					lStblListEntry.mStscBox.mFullBox = new FullBox();
					lStblListEntry.mStscBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseStscBox( lStblListEntry.mStscBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.STSZBOX )
				{
					lStblListEntry.mType = eBoxType.kStsz;
					lStblListEntry.mStszBox = new StszBox();
					lStblListEntry.mStszBox.mFullBox = new FullBox();
					lStblListEntry.mStszBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseStszBox( lStblListEntry.mStszBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.STCOBOX )
				{
					lStblListEntry.mType = eBoxType.kStco;
					lStblListEntry.mStcoBox = new StcoBox();
					lStblListEntry.mStcoBox.mFullBox = new FullBox();
					lStblListEntry.mStcoBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseStcoBox( lStblListEntry.mStcoBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else if( lBoxHeader.mType == Constants.STSSBOX )
				{
					lStblListEntry.mType = eBoxType.kStss;
					lStblListEntry.mStssBox = new StssBox();
					lStblListEntry.mStssBox.mFullBox = new FullBox();
					lStblListEntry.mStssBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseStssBox( lStblListEntry.mStssBox, aData, lOffset, lBoxHeader.mSize - lHeaderLen );
				}
				else
				{
					// Setting the entry to null keeps skipped children out of the list; the check
					// below appends only parsed ones.
					lStblListEntry = null;
					Box.PrintBoxHeader( lBoxHeader );
					lOffset += lBoxHeader.mSize - lHeaderLen;
				}

				if( lStblListEntry != null )
				{
					aStblBox.mList.AddLast( lStblListEntry );
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeStblBox( StblBox aStblBox )
		{
            

		}

		/// <summary>
		/// Walks the list in order and prints the header of the box named by each entry's mType. An
		/// entry whose mType has no branch here is passed over.
		/// </summary>
		public static void PrintStblBox( StblBox aStblBox )
		{
			LinkedListNode<StblListEntry> lTNodeOfLE = aStblBox.mList.First;			
			StblListEntry lTEntry = null;

			for( ; lTNodeOfLE != null; lTNodeOfLE = lTNodeOfLE.Next )
			{
				lTEntry = lTNodeOfLE.Value;
				if( lTEntry.mType == eBoxType.kStsd )
				{
					PrintBoxHeader( lTEntry.mStsdBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kStts )
				{
					PrintBoxHeader( lTEntry.mSttsBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kCtts )
				{
					PrintBoxHeader( lTEntry.mCttsBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kStsc )
				{
					PrintBoxHeader( lTEntry.mStscBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kStsz )
				{
					PrintBoxHeader( lTEntry.mStszBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kStz2 )
				{
					PrintBoxHeader( lTEntry.mStz2Box.mFullBox.mBoxHeader );
            }
				else if( lTEntry.mType == eBoxType.kStco )
				{
					PrintBoxHeader( lTEntry.mStcoBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kCo64 )
				{
					PrintBoxHeader( lTEntry.mCo64Box.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kStss )
				{
					PrintBoxHeader( lTEntry.mStssBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kStsh )
				{
					PrintBoxHeader( lTEntry.mStshBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kPadb )
				{
					PrintBoxHeader( lTEntry.mPadbBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kStdp )
				{
					PrintBoxHeader( lTEntry.mStdpBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kSdtp )
				{
					PrintBoxHeader( lTEntry.mSdtpBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kSbgp )
				{
					PrintBoxHeader( lTEntry.mSbgpBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kSgpd )
				{
					PrintBoxHeader( lTEntry.mSgpdBox.mFullBox.mBoxHeader );
				}
				else if( lTEntry.mType == eBoxType.kSubs )
				{
					PrintBoxHeader( lTEntry.mSubsBox.mFullBox.mBoxHeader );
				}
			}
		}

		/// <summary>
		/// Reads the 8 bytes common to every sample entry: 6 reserved bytes, then the 16-bit data
		/// reference index. It always returns 8 and ignores aDataLen, so the visual, audio and hint
		/// parsers add 8 and go on with their own fields.
		/// </summary>
		public static UInt32 ParseSampleEntryBox( SampleEntry aSampleEntry, byte[] aData, UInt32 aOffset, UInt32 aDataLen )
		{
			UInt32 lOffset = aOffset;
			lOffset += 6;

			aSampleEntry.mDataReferenceIndex = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			lOffset -= aOffset;

			return lOffset;
		}

		/// <summary>
		/// Parses an avcC record. After skipping its first 5 bytes, it reads a count of SPS units
		/// from the low 5 bits of one byte, then reads each unit as a 16-bit length followed by
		/// that many bytes; it repeats the same steps for PPS units. Each unit is copied into its
		/// own Buffer. Example: a count byte of 0xE1 gives 1 SPS, and a following length of 0x0019
		/// copies 25 bytes.
		/// </summary>
		public static UInt32 MK_ContainerParser_ParseAVCC( AVCC aAVCC, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			MKCommon.Buffer lBuffer = null;
			byte lSize = 0;
			byte i = 0;
			UInt16 j = 0;

			lOffset += 5;

			aAVCC.mSPS = new LinkedList<MKCommon.Buffer>();
			// The high three bits of this byte are masked off, so only the low five carry the
			// count.
			lSize = ( byte )( Endian.MK_LdB_U8( aData, lOffset ) & 0x1f );
			lOffset += 1;

			for( i = 0; i < lSize; ++i )
			{
				lBuffer = new MKCommon.Buffer();
				j = Endian.MK_LdB_U16( aData, lOffset );
				lOffset += 2;

				// Copies j bytes starting at lOffset. A zero length appends nothing, but an entry
				// is still added to the list.
				lBuffer.MK_Buffer_Append( aData, lOffset, j );
				lOffset += j;

				aAVCC.mSPS.AddLast( lBuffer );
			}

			aAVCC.mPPS = new LinkedList<MKCommon.Buffer>();
			// Read and masked the same way as the SPS count.
			lSize = ( byte )(Endian.MK_LdB_U8( aData, lOffset ) & 0x1f );
			lOffset += 1;

			for( i = 0; i < lSize; ++i )
			{
				lBuffer = new MKCommon.Buffer();
				j = Endian.MK_LdB_U16( aData, lOffset );
				lOffset += 2;

				lBuffer.MK_Buffer_Append( aData, lOffset, j );
				lOffset += j;

				aAVCC.mPPS.AddLast( lBuffer );
			}


			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		/// <summary>
		/// Reads the fixed part of a visual sample entry, which is 78 bytes including the 8-byte
		/// common part, then scans the remaining child boxes for avcC and esds. Example: an entry
		/// whose content is exactly 78 bytes has no children, and the loop does not run.
		/// </summary>
		public static UInt32 ParseVisualSampleEntry( VisualSampleEntry aVisualSampleEntry, byte[] aData, UInt32 aOffset, UInt32 aDataLen )
		{
			UInt32 lOffset = aOffset;
			UInt32 lBoxLen = 0;
			BoxHeader lBoxHeader = new BoxHeader();

			lOffset += ParseSampleEntryBox(aVisualSampleEntry.mSampleEntry, aData, lOffset, aDataLen );
			// Skips 2 pre-defined and 2 reserved bytes, then 12 more pre-defined bytes.
			lOffset += 2 + 2;
			lOffset += 12;
			
			aVisualSampleEntry.mWidth = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			aVisualSampleEntry.mHeight = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			// Horizontal and vertical resolution are kept as raw 32-bit words.
			aVisualSampleEntry.mHorizResolution = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			aVisualSampleEntry.mVertResolution = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			// Skips the 4 reserved bytes before the frame count.
			lOffset += 4;

			aVisualSampleEntry.mFrameCount = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			// Copies the 32-byte compressor name field as raw bytes. mCompressorName must already
			// have room for 32 bytes, or BlockCopy throws.
			System.Buffer.BlockCopy( aData, (int)lOffset, aVisualSampleEntry.mCompressorName, 0, 32);
			lOffset += 32;

			aVisualSampleEntry.mDepth = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			// Skips the final 2-byte pre-defined field before any child boxes.
			lOffset += 2;

            // The loop stops when the content is used up, or when ParseBoxHeader returns 0 because
            // fewer than 8 bytes, or too few for an extended header, remain.
            while (lOffset - aOffset < aDataLen &&
				( lBoxLen = Box.ParseBoxHeader(lBoxHeader, aData, lOffset, aDataLen - (lOffset - aOffset))) > 0 )
			{
				if( Constants.AVCC == lBoxHeader.mType )
				{
					// For recognised children, the header length is added first and the body is
					// then parsed from just after it.
					lOffset += lBoxLen;
					aVisualSampleEntry.mAVCC = new AVCC();
					lOffset += MK_ContainerParser_ParseAVCC( aVisualSampleEntry.mAVCC, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( Constants.ESDS == lBoxHeader.mType )
				{
					lOffset += lBoxLen;
					aVisualSampleEntry.mESDSBox = new ESDSBox();
					lOffset += MK_ContainerParser_ParseESDS( aVisualSampleEntry.mESDSBox, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else
				{
					// Unknown children are skipped whole. The header length was not added in this
					// branch, so adding mSize alone lands on the next child.
					lOffset += lBoxHeader.mSize;
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		/// <summary>
		/// Tag bytes for the descriptors handled inside an esds box: ES, decoder config,
		/// decoder-specific info and SL config.
		/// </summary>
		private static readonly byte MK_ES_DESCRIPTOR_TAG = 0x3;
		private static readonly byte MK_DECODER_CONFIG_DESCRIPTOR_TAG = 0x4;
		private static readonly byte MK_DECODER_SPECIFIC_CONFIG_DESCRIPTOR_TAG = 0x5;
		private static readonly byte MK_SL_DESCRIPTOR_TAG = 0x6;

		/// <summary>
		/// Decodes a descriptor length stored as 7-bit groups, most significant first, where a set
		/// high bit means another byte follows. It writes the length to aLen and returns how many
		/// bytes it read. Example: bytes 0x81 0x7F give aLen = (1 &lt;&lt; 7) | 0x7F = 255 and a
		/// return of 2, while a single 0x10 gives 16 and a return of 1. aDataLen is not consulted,
		/// so reading continues until a byte with the high bit clear.
		/// </summary>
		public static UInt32 MK_ContainerParser_GetDescLen( byte[] aData, UInt32 aOffset, UInt32 aDataLen, ref UInt32 aLen)
		{
			UInt32 lOffset = aOffset;
			byte i = 0;

			aLen = 0;
			while( ( ( i = Endian.MK_LdB_U8( aData, lOffset ) ) & 0x80 ) != 0 )
			{
				aLen = ( aLen << 7 ) | ( UInt32 )( i & 0x7F );
				++lOffset;
			}
			
			aLen = ( aLen << 7 ) | ( UInt32 )( i & 0x7F );
			++lOffset;

			lOffset -= aOffset;
			return lOffset;
		}

		/// <summary>
		/// After the version and flags, looks for an ES descriptor. Inside it may come a decoder
		/// config descriptor, whose decoder-specific info payload is appended to
		/// mDecoderSpecInfoDesc, and then an SL descriptor, which is skipped by its length. Each
		/// level is entered only when its tag byte is present, so content without the ES tag
		/// consumes just the 4 header bytes. aESDSBox must already carry mFullBox and an mESDesc
		/// with its decoder config and Buffer, as ParseAudioSampleEntry sets up.
		/// </summary>
		public static UInt32 MK_ContainerParser_ParseESDS( ESDSBox aESDSBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lLen = 0;

			lOffset += Box.ParseFullBox( aESDSBox.mFullBox, aData, lOffset );

			if( MK_ES_DESCRIPTOR_TAG == Endian.MK_LdB_U8( aData, lOffset ) )
			{
				++lOffset;

				lOffset += MK_ContainerParser_GetDescLen(aData, lOffset, aDataLen - ( lOffset - aOffset ), ref lLen );
				// Skips the 3 bytes that follow the ES descriptor length before looking for the
				// decoder config tag.
				lOffset += 3;
				
				if( MK_DECODER_CONFIG_DESCRIPTOR_TAG == Endian.MK_LdB_U8( aData, lOffset ) )
				{
					++lOffset;

					lOffset += MK_ContainerParser_GetDescLen(aData, lOffset, aDataLen - ( lOffset - aOffset ), ref lLen );

					// Skips the fixed decoder config fields: 2 bytes, then as many bytes as
					// mBufferSizeDB holds, then two 32-bit words. The skip depends on that array's
					// length, so the array must be allocated at the field's size. Example: a
					// 3-element array skips 2 + 3 + 4 + 4 = 13 bytes.
					lOffset += 2 + (uint)aESDSBox.mESDesc.mDecoderConfigDesc.mBufferSizeDB.Length + 4 + 4;

					if( MK_DECODER_SPECIFIC_CONFIG_DESCRIPTOR_TAG == Endian.MK_LdB_U8( aData, lOffset ) )
					{
						++lOffset;

						lOffset += MK_ContainerParser_GetDescLen(aData, lOffset, aDataLen - ( lOffset - aOffset ), ref lLen );
						
						// The payload length comes from the descriptor length just decoded.
						// Example: a length of 2 appends the next 2 bytes to the Buffer.
						aESDSBox.mESDesc.mDecoderConfigDesc.mDecoderSpecInfoDesc.MK_Buffer_Append( aData, lOffset, lLen );
						lOffset += lLen;
					}
				}

				// The SL tag is checked after the decoder config branch, whether or not that
				// branch ran.
				if( MK_SL_DESCRIPTOR_TAG == Endian.MK_LdB_U8( aData, lOffset ) )
				{
					++lOffset;

					lOffset += MK_ContainerParser_GetDescLen(aData, lOffset, aDataLen - ( lOffset - aOffset ), ref lLen );
					lOffset += lLen;
				}
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		/// <summary>
		/// Reads the fixed audio fields, which are 28 bytes including the 8-byte common part, then
		/// scans the child boxes. An esds child gets a fully built ESDSBox tree before ParseESDS
		/// fills it in; other children are skipped by their size.
		/// </summary>
		public static UInt32 ParseAudioSampleEntry( AudioSampleEntry aAudioSampleEntry, byte[] aData, UInt32 aOffset, UInt32 aDataLen )
		{
			UInt32 lOffset = aOffset;
			UInt32 lBoxLen = 0;
			BoxHeader lBoxHeader = new BoxHeader();

			lOffset += ParseSampleEntryBox( aAudioSampleEntry.mSampleEntry, aData, lOffset, aDataLen );
			// Skips the 8 reserved bytes before the channel count.
			lOffset += 8;

			aAudioSampleEntry.mChannelCount = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			aAudioSampleEntry.mSampleSize = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			// Skips 2 pre-defined and 2 reserved bytes before the sample rate.
			lOffset += 2;
			lOffset += 2;

			// Keeps only the upper 16 bits of the sample rate word, its integer part. Example:
			// 0xAC440000 >> 16 = 0xAC44 = 44100.
			aAudioSampleEntry.mSampleRate = ( Endian.MK_LdB_U32( aData, lOffset ) ) >> 16;
			lOffset += 4;

			while (lOffset - aOffset < aDataLen &&
				( lBoxLen = Box.ParseBoxHeader(lBoxHeader, aData, lOffset, aDataLen - (lOffset - aOffset))) != 0 )
			{
				if( Constants.ESDS == lBoxHeader.mType )
				{
					lOffset += lBoxLen;
					aAudioSampleEntry.mESDSBox = new ESDSBox();
					// Builds the whole descriptor chain, down to the Buffer, because ParseESDS
					// writes into each level without creating it.
					aAudioSampleEntry.mESDSBox.mFullBox = new FullBox();
					aAudioSampleEntry.mESDSBox.mESDesc = new ESDesc();
					aAudioSampleEntry.mESDSBox.mESDesc.mDecoderConfigDesc = new DecoderConfigDesc();
					aAudioSampleEntry.mESDSBox.mESDesc.mDecoderConfigDesc.mDecoderSpecInfoDesc= new MKCommon.Buffer();

					lOffset += Box.MK_ContainerParser_ParseESDS( aAudioSampleEntry.mESDSBox, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else
				{
					lOffset += lBoxHeader.mSize;
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		/// <summary>
		/// After the 8-byte common part, copies the rest of the entry as opaque bytes into mData
		/// and records its length in mDataLen. Example: aDataLen 24 stores 16 bytes.
		/// </summary>
		public static UInt32 ParseHintSampleEntry( HintSampleEntry aHintSampleEntry, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			BoxHeader lBoxHeader = new BoxHeader();

			lOffset += Box.ParseSampleEntryBox( aHintSampleEntry.mSampleEntry, aData, lOffset, aDataLen );

			aHintSampleEntry.mDataLen = aDataLen - ( lOffset - aOffset );
			aHintSampleEntry.mData = new byte[aHintSampleEntry.mDataLen];
			System.Buffer.BlockCopy( aData, (int)lOffset, aHintSampleEntry.mData, 0, (int)aHintSampleEntry.mDataLen );
			lOffset += aHintSampleEntry.mDataLen;

			while(lOffset - aOffset < aDataLen && 
				Box.ParseBoxHeader(lBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset )) != 0 )
			{
				lOffset += lBoxHeader.mSize;
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeHintSampleEntry( HintSampleEntry aHintSampleEntry )
		{
            
        }

		private void FreeVisualSampleEntry( VisualSampleEntry aVisualSampleEntry )
		{
            
        }

		private void FreeAudioSampleEntry( VisualSampleEntry aAudioSampleEntry )
		{
            
        }
        #endregion

        #region << Sample Description Box >>

        /// <summary>
        /// Throws for handler types other than sound, video, hint and the nmhd marker. For nmhd it
        /// reads only the version and flags and reports the whole content as consumed. Otherwise it
        /// reads the entry count, then for each entry parses that entry's own box header. It hands
        /// mSize minus the header length to the audio, visual or hint entry parser chosen by the
        /// handler type, so all entries in one stsd are read the same way.
        /// </summary>
        public static UInt32 ParseStsdBox( StsdBox aStsdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen, UInt32 aHandlerType)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;
			StsdListEntry lStsdListEntry = null;
			UInt32 lHeaderLen = 0;
				
			aStsdBox.mList = new LinkedList<StsdListEntry>();
			
			if( Constants.SOUN != aHandlerType &&
				Constants.VIDE != aHandlerType &&
				Constants.HINT != aHandlerType &&
				Constants.NMHDBOX != aHandlerType )
			{
				throw new Exception("Unsupported handler type");
			}
			else if( Constants.NMHDBOX == aHandlerType )
			{
				// Version and flags are recorded but the entries are not read, and the value
				// returned equals aDataLen.
				Box.ParseFullBox( aStsdBox.mFullBox, aData, lOffset);
				lOffset = aOffset + aDataLen;
				return lOffset - aOffset;
			}

			//fullBox
			lOffset += Box.ParseFullBox( aStsdBox.mFullBox, aData, lOffset );
			
			aStsdBox.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
		
			for( i = 0; i < aStsdBox.mEntryCount; ++i )
			{
				lStsdListEntry = new StsdListEntry();
				if( Constants.SOUN == aHandlerType )
				{
					lStsdListEntry.mType = eHandlerType.kAudio;
					lStsdListEntry.mAudioSampleEntry = new AudioSampleEntry();
					lStsdListEntry.mAudioSampleEntry.mSampleEntry = new SampleEntry();
					lStsdListEntry.mAudioSampleEntry.mSampleEntry.mBoxHeader = new BoxHeader();
					// The remaining length of the stsd is passed so that ParseBoxHeader refuses a
					// header that would run past it.
					lHeaderLen = Box.ParseBoxHeader( lStsdListEntry.mAudioSampleEntry.mSampleEntry.mBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
					lOffset += lHeaderLen;
					
					lOffset += Box.ParseAudioSampleEntry( lStsdListEntry.mAudioSampleEntry, aData, lOffset, lStsdListEntry.mAudioSampleEntry.mSampleEntry.mBoxHeader.mSize - lHeaderLen );
				}
				else if( Constants.VIDE == aHandlerType )
				{
					lStsdListEntry.mType = eHandlerType.kVideo;					
					lStsdListEntry.mVisualSampleEntry = new VisualSampleEntry();
					lStsdListEntry.mVisualSampleEntry.mSampleEntry = new SampleEntry();
					lStsdListEntry.mVisualSampleEntry.mSampleEntry.mBoxHeader = new BoxHeader();
					lHeaderLen = Box.ParseBoxHeader( lStsdListEntry.mVisualSampleEntry.mSampleEntry.mBoxHeader, aData, lOffset, aDataLen - (lOffset - aOffset) );
					lOffset += lHeaderLen;
					
					lOffset += Box.ParseVisualSampleEntry( lStsdListEntry.mVisualSampleEntry, aData, lOffset, lStsdListEntry.mVisualSampleEntry.mSampleEntry.mBoxHeader.mSize - lHeaderLen );
				}
				else
				{
					lStsdListEntry.mType = eHandlerType.kHint;
					lStsdListEntry.mHintSampleEntry = new HintSampleEntry();
					lStsdListEntry.mHintSampleEntry.mSampleEntry = new SampleEntry();
					lStsdListEntry.mHintSampleEntry.mSampleEntry.mBoxHeader = new BoxHeader();
					lHeaderLen = Box.ParseBoxHeader( lStsdListEntry.mHintSampleEntry.mSampleEntry.mBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
					lOffset += lHeaderLen;
					
					lOffset += Box.ParseHintSampleEntry( lStsdListEntry.mHintSampleEntry, aData, lOffset, lStsdListEntry.mHintSampleEntry.mSampleEntry.mBoxHeader.mSize - lHeaderLen );
				}
				
				if( lStsdListEntry != null )
				{
					aStsdBox.mList.AddLast( lStsdListEntry );
				}
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeStsdBox( StsdBox aStsdBox )
		{
            
		}
        #endregion

        #region << Decoding Time to Sample Box >>

        /// <summary>
        /// Reads the entry count, then pairs of 32-bit values: sample count and sample delta.
        /// Example: 3 entries need 4 + 4 + 3 * 8 = 32 bytes, and CheckEntryCount throws if the box
        /// or the array is shorter.
        /// </summary>
        public static UInt32 ParseSttsBox( SttsBox aSttsBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;
			
			lOffset += Box.ParseFullBox( aSttsBox.mFullBox, aData, lOffset );

			aSttsBox.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			CheckEntryCount( aSttsBox.mEntryCount, 8, aData, aOffset, lOffset, aDataLen );
			aSttsBox.mList = new LinkedList<SttsEntry>();

			for( i = 0; i < aSttsBox.mEntryCount; ++i )
			{
				SttsEntry lSttsEntry = new SttsEntry();
				lSttsEntry.mSampleCount = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				lSttsEntry.mSampleDelta = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				aSttsBox.mList.AddLast( lSttsEntry );
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeSttsBox( SttsBox aSttsBox )
		{
            
        }
        #endregion

        #region << Sync Sample Box >>
			
        /// <summary>
        /// Reads the count of sync samples, then that many 32-bit sample numbers; CheckEntryCount
        /// is given 4 bytes per entry.
        /// </summary>
        public static UInt32 ParseStssBox( StssBox aStssBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;
			
			lOffset += Box.ParseFullBox( aStssBox.mFullBox, aData, lOffset );

			aStssBox.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			CheckEntryCount( aStssBox.mEntryCount, 4, aData, aOffset, lOffset, aDataLen );
			aStssBox.mSampleNumber = new LinkedList<uint>();

			for( i = 0; i < aStssBox.mEntryCount; ++i )
			{
				aStssBox.mSampleNumber.AddLast( Endian.MK_LdB_U32( aData, lOffset ) );
				lOffset += 4;
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeStssBox( StssBox aStssBox )
		{
            
        }
        #endregion

        #region << Composition Time to Sample Box >>

        /// <summary>
        /// Same layout as stts: a count, then pairs of 32-bit values (sample count and sample
        /// offset), with the offset read as unsigned.
        /// </summary>
        public static UInt32 ParseCttsBox( CttsBox aCttsBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;

			// lOffset still equals aOffset at this point, so passing aOffset reads the same four
			// header bytes.
			lOffset += Box.ParseFullBox( aCttsBox.mFullBox, aData, aOffset );

			aCttsBox.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			CheckEntryCount( aCttsBox.mEntryCount, 8, aData, aOffset, lOffset, aDataLen );
			aCttsBox.mSampleArray = new LinkedList<CttsEntry>();

			for( i = 0; i < aCttsBox.mEntryCount; ++i )
			{
				CttsEntry lCttsEntry = new CttsEntry();
				lCttsEntry.mSampleCount = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				lCttsEntry.mSampleOffset = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				aCttsBox.mSampleArray.AddLast( lCttsEntry );
            }

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeCttsBox( CttsBox aCttsBox )
		{
            
        }
        #endregion

        #region << Sample To Chunk Box >>

        /// <summary>
        /// Each entry is three 32-bit values (first chunk, samples per chunk and sample description
        /// index), so 12 bytes are checked per entry. Example: 2 entries need 4 + 4 + 24 = 32
        /// bytes.
        /// </summary>
        public static UInt32 ParseStscBox( StscBox aStscBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;

			lOffset += Box.ParseFullBox( aStscBox.mFullBox, aData, aOffset );

			aStscBox.mEntryCount =  Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			CheckEntryCount( aStscBox.mEntryCount, 12, aData, aOffset, lOffset, aDataLen );
			aStscBox.mList = new LinkedList<StscEntry>();

			for( i = 0; i < aStscBox.mEntryCount; ++i )
			{
				StscEntry lStscEntry = new StscEntry();
				lStscEntry.mFirstChunk = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				lStscEntry.mSamplesPerChunk = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				lStscEntry.mSampleDescriptionIndex = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
				
				aStscBox.mList.AddLast( lStscEntry );
            }

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeStscBox( StscBox aStscBox )
		{
            
        }

        #endregion

        #region << Sample Size Box >>
        
        /// <summary>
        /// Reads a default sample size and a sample count. A nonzero default means every sample has
        /// that size and no table follows, so mSamplesSizes is not created. Only when the default
        /// is 0 is a table of mSampleCount 32-bit sizes read. Example: size 0 with count 3 needs 4
        /// + 8 + 12 = 24 bytes, while size 512 with count 3 needs only 12.
        /// </summary>
        public static UInt32 ParseStszBox( StszBox aStszBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;

			lOffset += Box.ParseFullBox( aStszBox.mFullBox, aData, aOffset );

			aStszBox.mSampleSize = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			aStszBox.mSampleCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			if( aStszBox.mSampleSize == 0 )
			{
				CheckEntryCount( aStszBox.mSampleCount, 4, aData, aOffset, lOffset, aDataLen );
				aStszBox.mSamplesSizes = new uint[aStszBox.mSampleCount];

				for( i = 0; i < aStszBox.mSampleCount; ++i )
				{
					aStszBox.mSamplesSizes[i] = Endian.MK_LdB_U32( aData, lOffset );
					lOffset += 4;
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeStszBox( StszBox aStszBox )
		{
            
        }
        #endregion

        #region << Compact Sample Size Box >>
		
		/// <summary>
		/// Reads 3 reserved bytes, a field size and a sample count, then sizes packed at 4, 8 or 16
		/// bits each into mList. A field size other than these three reads no sizes and leaves the
		/// list empty.
		/// </summary>
		public static UInt32 ParseStz2Box( Stz2Box aStz2Box, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 j = 0;
			byte val = 0;

			lOffset += Box.ParseFullBox( aStz2Box.mFullBox, aData, lOffset );

			lOffset += 3;

			aStz2Box.mFieldSize = Endian.MK_LdB_U8( aData, lOffset );
			lOffset += 1;
			
			aStz2Box.mSampleCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			aStz2Box.mList = new LinkedList<ushort>();
			// At 4 bits, two sizes share one byte, high nibble first. Example: byte 0x3A yields 3
			// then 10, and a count of 4 reads 2 bytes.
			if( 4 == aStz2Box.mFieldSize )
			{
				for( j = 0; j < ( aStz2Box.mSampleCount / 2 ); ++j )
				{
					val = Endian.MK_LdB_U8( aData, lOffset );
					aStz2Box.mList.AddLast( ( ushort )(( val >> 4 ) & 0x0F ) );
					aStz2Box.mList.AddLast( ( ushort )( val & 0x0F ) );
					++lOffset;
				}
			}
			else if( 8 == aStz2Box.mFieldSize )
			{
				for( j = 0; j < aStz2Box.mSampleCount; ++j )
				{
					aStz2Box.mList.AddLast( ( ushort )Endian.MK_LdB_U8( aData, lOffset ) );
					++lOffset;
				}
			}
			else if( 16 == aStz2Box.mFieldSize )
			{
				for( j = 0; j < aStz2Box.mSampleCount; ++j )
				{
					aStz2Box.mList.AddLast( ( ushort )Endian.MK_LdB_U16( aData, lOffset ) );
					lOffset += 2;
				}
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeStz2Box( Stz2Box aStz2Box )
		{
            
        }

        #endregion

        #region << Chunk Offset Box >>

        /// <summary>
        /// Reads the entry count, then that many 32-bit chunk offsets into an array sized by the
        /// count, once CheckEntryCount confirms that 4 bytes per entry fit.
        /// </summary>
        public static UInt32 ParseStcoBox( StcoBox aStcoBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;

			lOffset += Box.ParseFullBox( aStcoBox.mFullBox, aData, aOffset );

			aStcoBox.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			CheckEntryCount( aStcoBox.mEntryCount, 4, aData, aOffset, lOffset, aDataLen );
			aStcoBox.mChunkOffsets = new uint[aStcoBox.mEntryCount];
	
			for( i = 0; i < aStcoBox.mEntryCount; ++i )
			{
				aStcoBox.mChunkOffsets[i] = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeStcoBox( StcoBox aStcoBox )
		{
            
        }
        #endregion

        #region << Chunk Large Offset Box >>

        /// <summary>
        /// Like stco but with 64-bit chunk offsets, so 8 bytes per entry are checked and read.
        /// </summary>
        public static UInt32 ParseCo64Box( Co64Box aCo64Box, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;

			lOffset += Box.ParseFullBox( aCo64Box.mFullBox, aData, lOffset );

			aCo64Box.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			CheckEntryCount( aCo64Box.mEntryCount, 8, aData, aOffset, lOffset, aDataLen );
			aCo64Box.mList = new LinkedList<ulong>();
			for( i = 0; i < aCo64Box.mEntryCount; ++i )
			{
				aCo64Box.mList.AddLast( Endian.MK_LdB_U64( aData, lOffset ) );
				lOffset += 8;
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeCo64Box( Co64Box aCo64Box )
		{
            
        }
        #endregion
        
        #region << Progressive Sample Box >>
        public static UInt32 ParseSdtpBox( SdtpBox aSdtpBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			MKType.MK_ASSERT( false );
			return aDataLen;
		}

        #endregion

        #region << Sample To Group Box >>
        public static UInt32 ParseSbgpBox( SbgpBox aSbgpBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			MKType.MK_ASSERT(false);
			return aDataLen;
		}
        #endregion

        #region << Sub-Sample Information Box >>
        public static UInt32 ParseSubsBox( SubsBox aSubsBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			MKType.MK_ASSERT( false );
			return aDataLen;
		}
        #endregion
        
        #region << Movie Extends Box >>
        /// <summary>
        /// Reads an mehd child into the existing aMvexBox.mMehdBox, which must already be allocated
        /// along with its mFullBox. Each trex child is appended to mTrackExtensions as a new
        /// TrexBox, in file order. Other children are skipped by their size.
        /// </summary>
        public static UInt32 ParseMvexBox( MvexBox aMvexBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lBoxLen = 0;
			BoxHeader lBoxHeader = new BoxHeader();
			TrexBox lTrexBox = null;
			
			aMvexBox.mTrackExtensions = new LinkedList<TrexBox>();

            while(lOffset - aOffset < aDataLen)
			{
				lBoxHeader = new BoxHeader();
				lBoxLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				lOffset += lBoxLen;
				
				if( lBoxHeader.mType == Constants.MEHDBOX )
				{
					aMvexBox.mMehdBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseMehdBox( aMvexBox.mMehdBox, aData, lOffset, lBoxHeader.mSize - lBoxLen );
				}
				else if( Constants.TREXBOX == lBoxHeader.mType )
				{
					lTrexBox = new TrexBox();
					lTrexBox.mFullBox = new FullBox();
					lTrexBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseTrexBox( lTrexBox, aData, lOffset, lBoxHeader.mSize - lBoxLen );
					
					aMvexBox.mTrackExtensions.AddLast( lTrexBox );
				}
				else
				{
					lOffset += lBoxHeader.mSize - lBoxLen;
					Box.PrintBoxHeader( lBoxHeader );
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeMvexBox( MvexBox aMvexBox )
		{
            
        }
        #endregion

        #region << Movie Extends Header Box >>
        /// <summary>
        /// Reads the fragment duration as 64 bits for version 1 and 32 bits otherwise, so the
        /// content is 12 or 8 bytes.
        /// </summary>
        public static UInt32 ParseMehdBox( MehdBox aMehdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;

			lOffset += Box.ParseFullBox( aMehdBox.mFullBox, aData, aOffset );

			if (1 == aMehdBox.mFullBox.mVersion)
			{
				aMehdBox.mFragmentDuration = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;
			}
			else
			{
				aMehdBox.mFragmentDuration = Endian.MK_LdB_U32( aData, lOffset );
				lOffset += 4;
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }
        #endregion

        #region << Track Extends Box >>
        /// <summary>
        /// Reads five 32-bit default values after the version and flags, 24 bytes in all; the
        /// fields are stored as read.
        /// </summary>
        public static UInt32 ParseTrexBox( TrexBox aTrexBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			
			lOffset += Box.ParseFullBox( aTrexBox.mFullBox, aData, aOffset );
			
			aTrexBox.mTrackID = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			aTrexBox.mDefaultSampleDescriptionIndex = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			aTrexBox.mDefaultSampleDuration = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			aTrexBox.mDefaultSampleSize = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			aTrexBox.mDefaultSampleFlags = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }
        #endregion

        #region << Movie Fragment Random Access Box >>

        /// <summary>
        /// Collects each tfra child into aMfraBox.mList in file order.
        /// </summary>
        public static UInt32 ParseMfraBox( MfraBox aMfraBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lBoxLen = 0;
			BoxHeader lBoxHeader = new BoxHeader();
			TfraBox lTfraBox = null;

			aMfraBox.mList = new LinkedList<TfraBox>();

            while(lOffset - aOffset < aDataLen)
			{
				lBoxLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				lOffset += lBoxLen;

				if( Constants.TFRABOX == lBoxHeader.mType )
				{
					lTfraBox = new TfraBox();
					lTfraBox.mFullBox = new FullBox();
					lTfraBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseTfraBox( lTfraBox, aData, lOffset, lBoxHeader.mSize - lBoxLen );
					
					aMfraBox.mList.AddLast( lTfraBox );
				}
				else if( Constants.MFROBOX == lBoxHeader.mType )
				{
					continue;
				}
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		public static void FreeMfraBox( MfraBox aMfraBox )
		{
            
        }
        #endregion

        #region << Track Fragment Random Access Box >>

        /// <summary>
        /// Reads the track id, a word holding length sizes and the entry count, then that many
        /// entries. The low six bits of the word give three 2-bit sizes, each one less than the
        /// byte width of the traf, trun and sample numbers. An entry holds 16 bytes of time and
        /// moof offset in version 1 (8 in version 0) plus those three numbers; that total is the
        /// per-entry size given to CheckEntryCount.
        /// </summary>
        public static UInt32 ParseTfraBox( TfraBox aTfraBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lFlags = 0;
			UInt32 lNumAlloc = 0;
			UInt32 i = 0;
			
			TfraEntry lTEntry = null;

			UInt32 lTrafLength = 0;
			UInt32 lTrunLength = 0;
			UInt32 lSapdLength = 0;

			lOffset += Box.ParseFullBox( aTfraBox.mFullBox, aData, lOffset );

			aTfraBox.mTrackID = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			lFlags = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			// Example: a word of 0x15 gives traf 1, trun 1 and sample 1, so each number is 2 bytes
			// wide and a version 0 entry is 8 + 1 + 1 + 1 + 3 = 14 bytes.
			lTrafLength = ( lFlags & 0x30 ) >> 4;
			lTrunLength = ( lFlags & 0x0C ) >> 2;
			lSapdLength = ( lFlags & 0x03 );

			aTfraBox.mNumberOfEntries = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			// With zero entries, mEntries is not assigned and only the header fields are set.
			if (aTfraBox.mNumberOfEntries != 0)
			{
				CheckEntryCount( aTfraBox.mNumberOfEntries, ( ( 1 == aTfraBox.mFullBox.mVersion ) ? 16u : 8u ) + lTrafLength + lTrunLength + lSapdLength + 3, aData, aOffset, lOffset, aDataLen );
				aTfraBox.mEntries = new TfraEntry[aTfraBox.mNumberOfEntries];

				for( i = 0; i < aTfraBox.mNumberOfEntries; ++i )
				{
					lTEntry = new TfraEntry();
					aTfraBox.mEntries[i] = lTEntry;

					if (1 == aTfraBox.mFullBox.mVersion)
					{
						lTEntry.mTime = Endian.MK_LdB_U64( aData, lOffset );
						lOffset += 8;

						lTEntry.mMoofOffset = Endian.MK_LdB_U64( aData, lOffset );
						lOffset += 8;
					}
					else
					{
						lTEntry.mTime = Endian.MK_LdB_U32( aData, lOffset );
						lOffset += 4;

						lTEntry.mMoofOffset = Endian.MK_LdB_U32( aData, lOffset );
						lOffset += 4;
					}
				
					lTEntry.mTrafNumber = ReadTfraEntryValue( aData, lOffset, lTrafLength );
					// Each length field stores its width minus one, hence the + 1 when advancing.
					lOffset += lTrafLength + 1;

					lTEntry.mTrunNumber = ReadTfraEntryValue( aData, lOffset, lTrunLength );
					lOffset += lTrunLength + 1;

					lTEntry.mSampleNumber = ReadTfraEntryValue( aData, lOffset, lSapdLength );
					lOffset += lSapdLength + 1;
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeTfraBox( TfraBox aTfraBox )
		{
            
        }

		/// <summary>
		/// Reads aEntrieSize + 1 bytes big-endian into a 32-bit value. Example: size 1 with bytes
		/// 0x01 0x02 gives 0x0102 = 258; the largest 2-bit size, 3, reads 4 bytes and fills the
		/// whole value.
		/// </summary>
		public static UInt32 ReadTfraEntryValue( byte[] aData, UInt32 aOffset, UInt32 aEntrieSize)
		{
			UInt32 lOffset = aOffset;
			UInt32 r = 0;
			
			for( int i = 0; i <= aEntrieSize; ++i )
			{
					r <<= 8;
					r |= Endian.MK_LdB_U8(aData, lOffset);
				++lOffset;
			}
			
			return r;
			
		}
        #endregion
        
        #region << Free Space Box >>
        
        /// <summary>
        /// Keeps the whole content as an opaque byte copy and reports all of it consumed; an
        /// aDataLen of 0 yields an empty array.
        /// </summary>
        public static UInt32 ParseFreeBox( FreeBox aFreeBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aFreeBox.mData = new byte[aDataLen];
			System.Buffer.BlockCopy( aData, (int)aOffset, aFreeBox.mData, 0, (int)aDataLen );
			aFreeBox.mDataLen = aDataLen;

			return aDataLen;
		}

		public static void FreeFreeBox( FreeBox aFreeBox )
		{
            
        }
		
		/// <summary>
		/// Same opaque copy as ParseFreeBox, applied to skip boxes.
		/// </summary>
		private UInt32 ParseSkipBox( SkipBox aSkipBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aSkipBox.mData = new byte[aDataLen];
			System.Buffer.BlockCopy( aData, (int)aOffset, aSkipBox.mData, 0, (int)aDataLen );
			aSkipBox.mDataLen = aDataLen;

			return aDataLen;
		}

		public static void FreeSkipBox( SkipBox aSkipBox )
		{
            
        }
        #endregion

        #region << Hint Media Header Box >>

        /// <summary>
        /// Reads the 16-bit maximum and average PDU sizes and the 32-bit maximum and average
        /// bitrates, then skips 4 reserved bytes, for 4 + 16 = 20 bytes in all.
        /// </summary>
        public static UInt32 ParseHmhdBox( HmhdBox aHmhdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;

			lOffset += Box.ParseFullBox(aHmhdBox.mFullBox, aData, lOffset);

			aHmhdBox.mMaxPDUSize = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			aHmhdBox.mAvgPDUSize = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;
			
			aHmhdBox.mMaxBitrate = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			aHmhdBox.mAvgBitrate = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			lOffset += 4;
		
			lOffset -= aOffset;

			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }
        #endregion

        #region << Video Media Header Box >>

        /// <summary>
        /// Reads the graphics mode and three 16-bit colour values into mOpColor, which must hold
        /// three elements; the content is 4 + 8 = 12 bytes.
        /// </summary>
        public static UInt32 ParseVmhdBox( VmhdBox aVmhdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;
			
			lOffset += Box.ParseFullBox(aVmhdBox.mFullBox, aData, lOffset);

			aVmhdBox.mGraphicsMode = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			for( i = 0; i < 3; ++i )
			{
				aVmhdBox.mOpColor[i] = Endian.MK_LdB_U16( aData, lOffset );
				lOffset += 2;
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }
        #endregion

        #region << Sound Media Header Box >>

        /// <summary>
        /// Reads the 16-bit balance as a raw word and skips 2 reserved bytes, giving 8 bytes with
        /// the version and flags.
        /// </summary>
        public static UInt32 ParseSmhdBox( SmhdBox aSmhdBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;

			lOffset += Box.ParseFullBox(aSmhdBox.mFullBox, aData, aOffset);

			aSmhdBox.mBalance = Endian.MK_LdB_U16( aData, lOffset );
			lOffset += 2;

			lOffset += 2;

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }
        #endregion

        #region << (not specified) Media Header Box >>
        /// <summary>
        /// Has no fields beyond the version and flags, so matching content is exactly 4 bytes.
        /// </summary>
        public static UInt32 ParseNmhdBox( NmhdBox aNmhdBox, byte[] aData,UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			lOffset += Box.ParseFullBox( aNmhdBox.mFullBox, aData, lOffset );
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }
        #endregion
        
        #region << Box >>
		/// <summary>
		/// Reads a box header and returns its length. It reads 8 bytes of size and type, plus 8
		/// more for a 64-bit size when the 32-bit size is 1, plus 16 for a user type when the type
		/// is uuid, so the result is 8, 16, 24 or 32. It returns 0 when fewer than 8 bytes remain
		/// or an extended part does not fit. Example: size 1 with type uuid and aDataLen 32 returns
		/// 32, while aDataLen 20 reads the large size and then returns 0 at the user type check.
		/// </summary>
		public static UInt32 ParseBoxHeader( BoxHeader aBoxHeader, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			
			if(8 > aDataLen)
			{
				// lOffset still equals aOffset here, so this returns 0 and leaves aBoxHeader
				// untouched.
				return lOffset - aOffset;
			}
			
			aBoxHeader.mSize = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			aBoxHeader.mType = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;

			// mSize stays 1 in this case, and the real size is kept in mLargeSize.
			if( 1 == aBoxHeader.mSize)
			{
				if( ( lOffset - aOffset + 8 ) > aDataLen )
				{
					return 0;
				}
				
				aBoxHeader.mLargeSize = Endian.MK_LdB_U64( aData, lOffset );
				lOffset += 8;
			}

			if( Constants.UUIDBOX == aBoxHeader.mType )
			{
				if( ( lOffset - aOffset + 16 ) > aDataLen )
				{
					return 0;
				}
				
				// mUserType must already be an array of at least 16 bytes for this copy.
				System.Buffer.BlockCopy( aData, (int)lOffset, aBoxHeader.mUserType, 0, 16 );
				lOffset += 16;
			}
			
			lOffset -= aOffset;

			return lOffset;
		}

		/// <summary>
		/// Throws when aCount entries of aEntrySize bytes cannot fit in what is left of the box or
		/// of aData, whichever is smaller. The product is taken in 64 bits so that a huge count
		/// cannot wrap around: 0x20000001 * 8 is 0x100000008 and is caught. Example: box content
		/// starting at 100 with aDataLen 24 and a current offset of 108 leaves 16 bytes, so 2
		/// entries of 8 pass and 3 throw.
		/// </summary>
		private static void CheckEntryCount( UInt32 aCount, UInt32 aEntrySize, byte[] aData, UInt32 aBoxOffset, UInt32 aOffset, UInt32 aDataLen )
		{
			Int64 lRemaining = (Int64)aDataLen - ( aOffset - aBoxOffset );
			// Caps the limit at the bytes actually present, in case aDataLen claims more than the
			// array holds.
			Int64 lAvailable = (Int64)aData.Length - aOffset;
			if( lAvailable < lRemaining )
			{
				lRemaining = lAvailable;
			}

			if( (Int64)aCount * aEntrySize > lRemaining )
			{
				throw new Exception("Entry count exceeds box size");
			}
		}

		#endregion

        #region << Box - hint information box

        /// <summary>
        /// Each hint statistic parser reads one big-endian value at aOffset into its ref field and
        /// returns that value's fixed size, 8 here; aDataLen is not read.
        /// </summary>
        public static UInt32 ParseTrpyBox(ref UInt64 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U64( aData, aOffset );
			
			return 8;
		}

		/// <summary>
		/// Same pattern, with a 64-bit packet counter and 8 bytes consumed.
		/// </summary>
		public static UInt32 ParseNumpBox( ref UInt64 aPacketsSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aPacketsSent = Endian.MK_LdB_U64( aData, aOffset );
			
			return 8;
		}

		public static UInt32 ParseTpylBox( ref UInt64 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U64( aData, aOffset );
			
			return 8;
		}
		
		/// <summary>
		/// Same pattern, with a 32-bit value and 4 bytes consumed.
		/// </summary>
		public static UInt32 ParseNpckBox( ref UInt32 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U32( aData, aOffset );
			
			return 4;
		}

		public static UInt32 ParseTotlBox( ref UInt32 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U32( aData, aOffset );

			return 4;
		}
		
		public static UInt32 ParseTpayBox( ref UInt32 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U32( aData, aOffset );
			
			return 4;
		}

		/// <summary>
		/// Reads the period and the byte count as two consecutive 32-bit values, 8 bytes in all.
		/// </summary>
		public static UInt32 ParseMaxrBox( MaxrBox aMaxrBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aMaxrBox.mPeriod = Endian.MK_LdB_U32( aData, aOffset );
			aMaxrBox.mBytes = Endian.MK_LdB_U32( aData, aOffset + 4 );
			
			return 8;
		}

		public static UInt32 ParseDmedBoxf( ref UInt64 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U64( aData, aOffset );
			
			return 8;
		}

		public static UInt32 ParseDimmBox( ref UInt64 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U64( aData, aOffset );
			
			return 8;
		}

		public static UInt32 ParseDrepBox( ref UInt64 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U64( aData, aOffset );

			return 8;
		}
		
		/// <summary>
		/// Reads a signed 32-bit value, so negative stored values keep their sign; 4 bytes are
		/// consumed.
		/// </summary>
		public static UInt32 ParseTminBox( ref Int32 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_S32( aData, aOffset );
			
			return 4;
		}

		public static UInt32 ParseTmaxBox( ref Int32 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_S32( aData, aOffset );
			
			return 4;
		}

		public static UInt32 ParsePmaxBox( ref UInt32 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U32( aData, aOffset );
			
			return 4;
		}

		public static UInt32 ParseDmaxBox( ref UInt32 aBytesSent, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			aBytesSent = Endian.MK_LdB_U32( aData, aOffset );
			
			return 4;
		}

		/// <summary>
		/// Reads a 32-bit payload id, a one-byte length and then that many bytes of map string,
		/// copied raw with no terminator added. The content is 5 + count bytes. Example: a count of
		/// 10 gives 15.
		/// </summary>
		public static UInt32 ParsePaytBox( PaytBox aPaytBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			
			aPaytBox.mPayloadId = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			aPaytBox.mCount = Endian.MK_LdB_U8( aData, lOffset );
			lOffset += 1; 

			aPaytBox.mRTPMapString = new byte[aPaytBox.mCount];
			System.Buffer.BlockCopy( aData, (int)lOffset, aPaytBox.mRTPMapString, 0, (int)aPaytBox.mCount );
			lOffset += aPaytBox.mCount;
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}
        #endregion

        #region << Data Reference Box - url >>

        /// <summary>
        /// After the version and flags, if any bytes remain, scans for the first zero byte within
        /// the box and copies everything up to and including it into mLocation. Example: content
        /// bytes 'a', 'b', 0 give a 3-character string ending in the zero character and advance 3
        /// bytes. With no bytes after the header, mLocation is left unchanged.
        /// </summary>
        public static UInt32 ParseUrlBox( UrlBox aUrlBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;
			int j = 0;

			lOffset += Box.ParseFullBox( aUrlBox.mFullBox, aData, aOffset );

			if( lOffset - aOffset < aDataLen )
			{
				for(j = ( int )lOffset;j<aOffset + aDataLen;j++)
				{
					char c = (char)(aData[j]);
					if( c == (char)0 )
					{
						// l counts the terminator too, so the stored string keeps its final zero
						// character.
						int l = ( int )( j - lOffset + 1);
						
						char[] lUrlBuf = new char[l];
						
						for( i = 0; i < l; ++i )
						{
							lUrlBuf[i] = (char)( aData[i + lOffset] );
						}
						aUrlBox.mLocation = new string( lUrlBuf );
						lOffset += (UInt32)l;
						break;
					}
				}
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

            return lOffset;
        }

		private void FreeUrlBox( UrlBox aUrlBox )
		{
            
        }
        #endregion

        #region << Data Reference Box - urn >>

        public static UInt32 ParseUrnBox( UrnBox aUrnBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			return 0;
		}
		
		private void FreeUrnBox( UrnBox aUrnBox )
		{
            
		}
        #endregion

        #region << Data Reference Box - dref >>

        /// <summary>
        /// Reads the entry count, then for each entry a child header followed by a url or urn body.
        /// url and urn entries are appended to mList in order, with their kind in mType. The loop
        /// runs by the declared count, not by bytes remaining.
        /// </summary>
        public static UInt32 ParseDrefBox( DrefBox aDrefBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 i = 0;
			DataEntry lDataEntry = null;
			BoxHeader lBoxHeader = new BoxHeader();
			UInt32 lBoxLen;
			
			lOffset += Box.ParseFullBox( aDrefBox.mFullBox, aData, lOffset );

			aDrefBox.mEntryCount = Endian.MK_LdB_U32( aData, lOffset );
			lOffset += 4;
			
			aDrefBox.mList = new LinkedList<DataEntry>();

			for( i = 0; i < aDrefBox.mEntryCount; ++i )
			{
				lBoxHeader = new BoxHeader();
				lBoxLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				lOffset += lBoxLen;
				
				lDataEntry = new DataEntry();
				if( lBoxHeader.mType == Constants.URLBOX )
				{
					lDataEntry.mType = eDataEntryType.kUrlBox;
					lDataEntry.mUrlBox = new UrlBox();
					lDataEntry.mUrlBox.mFullBox = new FullBox();
					lDataEntry.mUrlBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += Box.ParseUrlBox( lDataEntry.mUrlBox, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else if( lBoxHeader.mType == Constants.URNBOX )
				{
					lDataEntry.mType = eDataEntryType.kUrnBox;
					lDataEntry.mUrnBox.mFullBox.mBoxHeader = lBoxHeader;
					lOffset += ParseUrnBox( lDataEntry.mUrnBox, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
				}
				else
				{
					lDataEntry = null;
				}
				
				if( lDataEntry != null )
				{
					aDrefBox.mList.AddLast( lDataEntry );
				}
			}

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeDrefBox( DrefBox aDrefBox )
		{
            
        }
        #endregion

        #region << Hint Track Information Box >>

        /// <summary>
        /// Reads a single child header from the hint track information content. An rtp child is
        /// parsed into the existing aHntiBox.mRTPBox and mSDPText is cleared. An sdp child's
        /// remaining bytes become mSDPText, and any other type throws. If the header cannot be
        /// read, nothing is consumed.
        /// </summary>
        public static UInt32 ParseHntiBox( HntiBox aHntiBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;
			UInt32 lHeaderLen;
			BoxHeader lBoxHeader = new BoxHeader();

			if( ( lHeaderLen = Box.ParseBoxHeader( lBoxHeader, aData, lOffset, aDataLen ) ) != 0 )
			{
				lOffset += lHeaderLen;

				if( Constants.RTPBOX == lBoxHeader.mType )
				{
					aHntiBox.mRTPBox.mBoxHeader = lBoxHeader;
					lOffset += ParseRtpBox( aHntiBox.mRTPBox, aData, lOffset, aDataLen - ( lOffset - aOffset ) );
					aHntiBox.mSDPText = null;
				}
				else if( Constants.SDPBOX == lBoxHeader.mType )
				{
					// Everything after the sdp header up to the end of the hnti content is taken
					// as text, one char per byte.
					int lSDPTextLen = ( int )( aDataLen - ( lOffset - aOffset ) );

					char[] lSDPText = new char[lSDPTextLen];
					for( int i = 0; i < lSDPTextLen; ++i )
					{
						lSDPText[i] = ( char )aData[lOffset + i];
					}
					aHntiBox.mSDPText = new string( lSDPText );

					lOffset += aDataLen - ( lOffset - aOffset );
				}
				else
				{
					throw new Exception();
				}
			}
			
			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}

		private void FreeHntiBox( HntiBox aHntiBox )
		{
            
        }
        #endregion

        #region << RTP Meta Box >>

        /// <summary>
        /// Reads the 32-bit description format, then turns all remaining bytes into mSDPText, one
        /// char per byte. Example: aDataLen 14 gives 10 characters.
        /// </summary>
        public static UInt32 ParseRtpBox( RtpBox aRtpBox, byte[] aData, UInt32 aOffset, UInt32 aDataLen)
		{
			UInt32 lOffset = aOffset;

			aRtpBox.mDescriptionFormat = Endian.MK_LdB_U32( aData, aOffset );
			lOffset += 4;

			int lSDPTextLen = ( int )( aDataLen - ( lOffset - aOffset ) );

			char[] lSDPText = new char[lSDPTextLen];
			for( int i = 0; i < lSDPTextLen; ++i )
			{
				lSDPText[i] = ( char )aData[lOffset + i];
			}
			aRtpBox.mSDPText = new string( lSDPText );
			lOffset += aDataLen - ( lOffset - aOffset );

			lOffset -= aOffset;
			MKType.MK_ASSERT(lOffset == aDataLen);

			return lOffset;
		}
		
		private void FreeRTPBox( RtpBox aRTPBox )
		{
            
        }
        #endregion

        #region << Print >>

        public static void PrintBoxHeader( BoxHeader aBoxHeader )
        {
        }
        #endregion

        #region << Media Header Box >>
        /// <summary>
        /// Returns null for a null media box; otherwise returns mMdhdBox, which is itself null if
        /// parsing found no mdhd child.
        /// </summary>
        public static MdhdBox MK_MDIA_GetMdhdBox( MdiaBox aMdiaBox )
		{
			if( aMdiaBox == null )
			{
				return null;
			}
			
			return aMdiaBox.mMdhdBox;
		}
        #endregion
    }
}
