namespace Operations.Model
{
	/// <summary>
	/// Reads two  data vector providers.  Presumably the two were set to start at the same point.
	/// </summary>
    interface ITwoDataVectorReader
    {
        /// <summary>
        /// The source for the first data vector
        /// </summary>
        IDataVectorProvider IDVP1 { get; set;  }

        /// <summary>
        /// The source for the second data vector
        /// </summary>
        IDataVectorProvider IDVP2 { get; set;  }

    }
}
