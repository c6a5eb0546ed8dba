using System;
using System.Xml.Serialization;
using System.IO;


namespace ValsaVex.Web.Api
{
	#region File Class

	/// <summary>
	/// Class that represents a file on disk
	/// </summary>
	[Serializable]
	[XmlRoot("FILE")]
	public class File
	{
		#region Members

		/// <summary>
		/// The date and time the file was created
		/// </summary>
		private DateTime creationTime;

		/// <summary>
		/// The file extension
		/// </summary>
		private String extension;

		/// <summary>
		/// The full filename
		/// </summary>
		private String fullName;

		/// <summary>
		/// Is the file readonly
		/// </summary>
		private Boolean isReadOnly;

		/// <summary>
		/// The file length
		/// </summary>
		private Int64 length;

		/// <summary>
		/// The name of the file
		/// </summary>
		private String name;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the creationTime
		/// </summary>
		public DateTime CreationTime
		{
			// The local creation time as FileInfo reported it when ToFile was called.
			get { return this.creationTime; }
			set { this.creationTime = value; }
		}

		/// <summary>
		/// Gets or sets the extension
		/// </summary>
		public String Extension
		{
			get { return this.extension; }
			set { this.extension = value; }
		}

		/// <summary>
		/// Gets or sets the fullName
		/// </summary>
		public String FullName
		{
			get { return this.fullName; }
			set { this.fullName = value; }
		}

		/// <summary>
		/// Gets or sets the isReadOnly
		/// </summary>
		public Boolean IsReadOnly
		{
			get { return this.isReadOnly; }
			set { this.isReadOnly = value; }
		}

		/// <summary>
		/// Gets or sets the length
		/// </summary>
		public Int64 Length
		{
			// Size in bytes.
			get { return this.length; }
			set { this.length = value; }
		}

		/// <summary>
		/// Gets or sets the name of the file
		/// </summary>
		public String Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		#endregion
	}

	#endregion

	#region FileExtensionMethod Class

	/// <summary>
	/// Static class that holds extension methods for the File class
	/// </summary>
	public static class FileExtensionMethod
	{
		/// <summary>
		/// Method that takes the File Info of a file and converts it to a File - used in Dropbox
		/// </summary>
		public static File ToFile(this FileInfo fileInfo)
		{
			// A null FileInfo is rejected before any property is read.
			fileInfo.ThrowIfNull<ArgumentNullException>("fileInfo");

			// Values are copied at this moment, so later changes on disk do not show in the File.
			// For a file that does not exist, reading Length throws FileNotFoundException.
			return new File()
			{
				CreationTime = fileInfo.CreationTime,
				Extension = fileInfo.Extension,
				FullName = fileInfo.FullName,
				IsReadOnly = fileInfo.IsReadOnly,
				Length = fileInfo.Length,
				Name = fileInfo.Name,
			};
		}
	}

	#endregion
}
