namespace Ixnotia.Locker.Api.Errors
{
	/// <summary>
	/// None (0) and Success (200) both mean no failure, so a check for success must accept either.
	/// 503 here is a database error rather than the HTTP meaning.
	/// </summary>
	public enum PolicyErrors
	{
 		/// <summary>
 		/// No error exist.
 		/// </summary>
		None															= 0,
 		/// <summary>
 		/// Success.  
 		/// </summary>
		Success															= 200,
 		/// <summary>
 		/// Invalid userId.  
 		/// </summary>
		InvalidUserId													= 203,
 		/// <summary>
 		/// Data Validation Failure.  
 		/// </summary>
		DataValidationFailure											= 206,
 		/// <summary>
 		/// Data Base Exception.  
 		/// </summary>
		DatabaseError													= 503,
 		/// <summary>
 		/// Unable to read policies.  
 		/// </summary>
		UnableToReadPolicies											= 600,
 		/// <summary>
 		/// Unable to retrieve matching policy.  
 		/// </summary>
		UnableToRetrieveMatchingPolicy									= 601,
 		/// <summary>
 		/// Invalid policy definition.  
 		/// </summary>
		InvalidPolicyDefinition											= 602,
 		/// <summary>
 		/// Internal server error.  
 		/// </summary>
		InternalServerError												= 500
	}
}
