namespace Nokia.CreativeStudio.FiltersPipeline
{
	/// <summary>
	/// Describes how images will be processed.
	/// We can process the same image in many ways - why we gather all known ways in a single boolean
	/// struct so we can check it fast in render loop.
	/// </summary>
	internal class ProcessingFlagsStruct
	{
		private volatile bool _processOffline = false;
		private volatile bool _processBlur = false;
		private volatile bool _processDepthOfField = false;
		/// <summary>
		/// Gets or sets a value which indicates whether real-time processing is to be used.
		/// </summary>
		public bool ProcessRealtime { get; set; }
		/// <summary>
		/// Gets or sets a value which indicates whether offline processing is to be used.
		/// </summary>
		public bool ProcessOffline
		{
			get { return _processOffline; }
			set
			{
				// Turning offline on or off sets real-time to the same value.
				ProcessRealtime = value;
				_processOffline = value;
			}
		}

		public bool ProcessBlur
		{
			get { return _processBlur; }
			set
			{
				// Blur and depth of field cascade through ProcessOffline, so setting either also
				// changes offline and real-time.
				ProcessOffline = value;
				_processBlur = value;
			}
		}

		public bool ProcessDepthOfField
		{
			get { return _processDepthOfField; }
			set
			{
				ProcessOffline = value;
				_processDepthOfField = value;
				// Turning depth of field off switches blur on, which in turn forces offline and
				// real-time on.
				if (!value)
				{
					ProcessBlur = true;
				}
			}
		}

		public bool ProcessDepthOfFieldAsPreview { get; set; }


		public void CopyTo(ProcessingFlagsStruct other)
		{
			other.ProcessRealtime = ProcessRealtime;
			// Backing fields are copied directly so the setter cascades do not alter the copied
			// values.
			other._processBlur = _processBlur;
			other._processDepthOfField = _processDepthOfField;
			other._processOffline = _processOffline;
			other.ProcessDepthOfFieldAsPreview = ProcessDepthOfFieldAsPreview;
		}

		public void Reset()
		{
			ProcessRealtime = false;
			// Fields are cleared directly, bypassing the cascade that would set blur back to true.
			_processDepthOfField = false;
			_processBlur = false;
			_processOffline = false;

			ProcessDepthOfFieldAsPreview = false;
		}
	}
}
