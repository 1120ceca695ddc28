using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Represents PDF document portfolio folder.
	/// </summary>
	public class PdfPortfolioFolder
	{

		/// <summary>
		/// Folder state lives in this dictionary; every setter writes straight into it, so reading
		/// a folder back needs no separate sync step.
		/// </summary>
		private PdfCosDictionary _container;
		private PdfPortfolioFolder _parent;
		private PdfPortfolioFolderCollection _folders;

		private PdfPortfolioItemAttributes _portfolioAttributes;
		private PdfImage _thumbnail;

		/// <summary>
		/// Initializes new instance of the <see cref="PdfPortfolioFolder"/> class.
		/// </summary>
		public PdfPortfolioFolder() : this( new PdfCosDictionaryContainer())
		{
			// Only new folders get the /Type entry and fresh dates; folders read from an existing
			// dictionary keep whatever they already hold.
			_container[PdfNames.Type] = PdfNames.Folder;
			this.CreationDate = DateTime.Now;
			this.ModifyDate = DateTime.Now;
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfPortfolioFolder"/> class.
		/// </summary>
		/// <param name="name">Folder name</param>
		public PdfPortfolioFolder( string name ) : this()
		{
			this.Name = name;
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfPortfolioFolder"/> class.
		/// </summary>
		internal PdfPortfolioFolder( PdfCosDictionary dictionary )
			: this( dictionary, new HashSet<PdfCosDictionary>() )
		{
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfPortfolioFolder"/> class,
		/// sharing the set of folder dictionaries already read in this tree.
		/// </summary>
		internal PdfPortfolioFolder( PdfCosDictionary dictionary, HashSet<PdfCosDictionary> loaded )
		{
			_container = dictionary;
			PdfCosDictionary ci = _container[PdfNames.CI] as PdfCosDictionary;
			if ( ci != null )
				_portfolioAttributes = new PdfPortfolioItemAttributes( ci );
			PdfCosStream thumb = _container[PdfNames.Thumb] as PdfCosStream;
			if ( thumb != null )
				_thumbnail = new PdfImage() { ImageStream = thumb };
			// Building the collection reads the /Child chain at once, so the whole subtree below a
			// loaded dictionary is created eagerly here.
			_folders = new PdfPortfolioFolderCollection( this, loaded );
		}

		/// <summary>
		/// Gets or sets folder dictionary.
		/// </summary>
		internal PdfCosDictionary Container
		{
			get { return _container; }
			set { _container = value; }
		}

		/// <summary>
		/// Gets or sets folder identifier.
		/// </summary>
		internal int LoadPane
		{
			get { return ID; }
		}

		internal int ID
		{
			// Returns -1 when /ID is absent, which SetIDs treats as "no id assigned yet".
			get { return _container.GetIntOrDefault( "/ID", -1 ); }
			set { _container[PdfNames.ID] = new PdfCosNumber( value ); }
		}

		/// <summary>
		/// Gets or sets name of the folder.
		/// </summary>
		public string Name
		{
			get { return _container.GetStringOrDefault( "/Name", "" ); }
			set
			{
				// Empty names are rejected as well as null, so a folder written through this
				// setter always carries a non-empty /Name.
				if ( string.IsNullOrEmpty( value ) )
					throw new ArgumentNullException( "Name" );
				_container[PdfNames.Name] = new PdfCosString( value );
			}
		}

		/// <summary>
		/// Gets or sets folder description.
		/// </summary>
		public string Description
		{
			get { return _container.GetStringOrDefault( "/Desc", "" ); }
			set
			{
				// Assigning null stores null under /Desc rather than an empty string; the getter
				// then reports "".
				if ( value != null )
					_container[PdfNames.Desc] = new PdfCosString( value );
				else
					_container[PdfNames.Desc] = null;
			}
		}

		/// <summary>
		/// Gets or sets folder creation date.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				// A missing /CreationDate reads as DateTime.MinValue rather than throwing.
				DateTime result = DateTime.MinValue;
				String d = _container.GetStringOrDefault( "/CreationDate", "" );
				if ( d != "" )
					result = PdfCosDate.ParseDateString( d );
				return result;
			}
			set
			{
				_container[PdfNames.CreationDate] = new PdfCosString( PdfCosDate.ToDateString( value ) );
			}
		}

		/// <summary>
		/// Gets or sets folder modification date.
		/// </summary>
		public DateTime ModifyDate
		{
			get
			{
				DateTime result = DateTime.MinValue;
				String d = _container.GetStringOrDefault( "/ModDate", "" );
				if ( d != "" )
					result = PdfCosDate.ParseDateString( d );
				return result;
			}
			set
			{
				_container[PdfNames.ModDate] = new PdfCosString( PdfCosDate.ToDateString( value ) );
			}
		}

		/// <summary>
		/// Gets or sets parent folder.
		/// </summary>
		public PdfPortfolioFolder Parent
		{
			get { return _parent; }
			internal set
			{
				// The /Parent entry is rewritten only on an actual change, and clearing the parent
				// stores null under /Parent.
				if ( _parent != value )
				{
					_parent = value;
                    if (_parent != null)
						_container[PdfNames.Parent] = _parent.Container;
					else
						_container[PdfNames.Parent] = null;
				}
			}
		}

		/// <summary>
		/// Gets collection of the folders in this folder.
		/// </summary>
		public PdfPortfolioFolderCollection Folders
		{
			get
			{
				return _folders;
			}
		}

		/// <summary>
		/// Gets or sets portfolio attributes relationships.
		/// </summary>
		public PdfPortfolioItemAttributes PortfolioAttributes
		{
			get
			{
				return _portfolioAttributes;
			}
			set
			{
				// The wrapper and the /CI entry are set together, so the attributes object and the
				// stored dictionary stay the same instance.
				if ( _portfolioAttributes != value )
				{
					_portfolioAttributes = value;
                    if (_portfolioAttributes != null)
						_container[PdfNames.CI] = _portfolioAttributes.PdfDictionary;
					else
						_container[PdfNames.CI] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets thumbnail representing this item within document portfolio.
		/// </summary>
		public PdfImage Thumbnail
		{
			get { return _thumbnail; }
			set
			{
				if ( _thumbnail != value )
				{
					_thumbnail = value;
                    if (_thumbnail != null)
						_container[PdfNames.Thumb] = _thumbnail.ImageStream;
					else
						_container[PdfNames.Thumb] = null;
				}
			}
		}


		internal void PrintCondition( ref int id )
		{
			SetParentFolder( ref id );
		}

		internal PdfPortfolioFolder BuildResource( int id )
		{
			return GetFolder( id );
		}

		/// <summary>
		/// Sets folder ids.
		/// </summary>
		internal int SetIDs()
		{
			// Returns the largest /ID in this subtree, or -1 when none is set; despite the name,
			// nothing is assigned here.
			int result = -1;
			if ( result < this.ID )
				result = this.ID;
			for ( int n = 0; n < _folders.Count; n++)
			{
				int i = _folders[n].SetIDs();
				if ( result < i )
					result = i;
			}
			return result;
		}

		/// <summary>
		/// Sets folder to be stored within pdf document.
		/// </summary>
		internal void SetParentFolder( ref int id )
		{
			// Numbers the tree depth-first in pre-order from the value passed in; on return id is
			// one past the last number used. For example, a root with two childless subfolders and
			// id = 1 gives 1, 2, 3 and leaves id at 4.
			this.ID = id;
			id++;
			for ( int n = 0; n < _folders.Count; n++)
			{
				_folders[n].SetParentFolder( ref id );
			}
		}

		/// <summary>
		/// Gets folder with specified id.
		/// </summary>
		internal PdfPortfolioFolder GetFolder( int id )
		{
			PdfPortfolioFolder result = null;
			// Depth-first search that stops at the first match, so a duplicated /ID resolves to
			// the earliest folder in pre-order.
			if ( this.ID == id )
			{
				result = this;
			}
			else
			{
				for ( int n = 0; n < _folders.Count; n++)
				{
					result = _folders[n].GetFolder( id );
					if ( result != null )
						break;
				}
			}
			return result;
		}

	}
}
