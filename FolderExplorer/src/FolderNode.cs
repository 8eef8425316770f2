/*
 * Models one folder in a scanned tree and keeps its statistics in step with every ancestor.
 * UpdateFiles reads the folder's top-level files from disk. It either rebuilds the file list
 * outright or compares it with the earlier list, then passes each added, changed, recovered or
 * removed file to the Add/Remove helpers. Each helper updates this node and then calls the same
 * helper on Parent, so a change reaches every ancestor's size, counts, error list, per-extension
 * totals and per-date buckets. Two static locks shared by all nodes guard the sorted lists, and
 * NumberingIDs later assigns IDs across the tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Extension;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Shared;
using Shared.Windows;
using FolderExplorer.Model;

namespace FolderExplorer
{
	/// <summary>
	/// One tree node: the folder's own record from the base model, plus its files, error files,
	/// subfolders and grouped totals for display and saving.
	/// </summary>
	public class FolderNode : FolderItemModel
	{
		/// <summary>
		/// Static, so one lock is shared by every node in every tree. Updates to any node's
		/// FileTypeList are serialized, even though each node has its own list.
		/// </summary>
		private static object lockObjectCount = new();
		/// <summary>
		/// Static lock guarding the three date-keyed lists of all nodes, kept apart from
		/// lockObjectCount so type and date updates do not wait on each other.
		/// </summary>
		private static object lockObjectDate = new();

		/// <summary>
		/// Set by whoever builds the tree; the root has none, and every cascading helper below
		/// stops at the node whose Parent is null.
		/// </summary>
		public FolderNode Parent;
		public string FolderFullName { get; set; }
		/// <summary>
		/// Gates IsExpanded; UpdateFiles also uses it to tell a folder that has been scanned before
		/// from one only just marked Added.
		/// </summary>
		public bool IsParsed { get; set; }
		/// <summary>
		/// The directory that contains this folder, not the folder itself; for example "C:\a\b"
		/// gives "C:\a".
		/// </summary>
		public string FolderPath { get { return Path.GetDirectoryName(FolderFullName); } }
		public ThreadSafeObservableCollection<FolderNode> Children { get; set; } = new();
		public ThreadSafeObservableCollection<FileItemModel> Files { get; set; } = new();
		public ThreadSafeObservableCollection<FileErrorItemModel> ErrorFiles { get; set; } = new();
		/// <summary>
		/// Keyed by the value ToDateLong derives from each file's timestamp; files whose timestamps
		/// give the same key share one entry holding a count and total size.
		/// </summary>
		public SortedList<long, FileListByCreationDateModel> FilesByCreation { get; set; } = new();
		public SortedList<long, FileListByLastAccessDateModel> FilesByLastAccess { get; set; } = new();
		public SortedList<long, FileListByLastWriteDateModel> FilesByLastWrite { get; set; } = new();
		/// <summary>
		/// Keyed by the lower-cased extension, so ".TXT" and ".txt" land in the same entry.
		/// </summary>
		public SortedList<string, FileListByTypeModel> FileTypeList { get; set; } = new();
		/// <summary>
		/// When set and the anonymize option is on, new file items get generated names in place of
		/// their real ones.
		/// </summary>
		public NameMapper FileFolderNameMapper { get; set; }

		private bool _IsSelected = false;
		public bool IsSelected
		{
			get { return _IsSelected; }
			set { _IsSelected = value; RaisePropertyChanged("IsSelected"); }
		}
		private bool _IsExpanded = false;
		/// <summary>
		/// A request to expand or collapse is dropped until IsParsed is true, so a node whose
		/// contents are not loaded yet cannot be opened.
		/// </summary>
		public bool IsExpanded
		{
			get { return _IsExpanded; }
			set
			{
				if (IsParsed)
				{
					_IsExpanded = value;
					RaisePropertyChanged("IsExpanded");
				}
			}
		}
		private TreeViewItem _treeviewitem = null;
		public TreeViewItem Item
		{
			get { return _treeviewitem; }
			set { _treeviewitem = value; RaisePropertyChanged("Item"); }
		}

		/// <summary>
		/// The assignments go through the property setters, so they raise change notifications.
		/// IsExpanded is set before IsParsed, so that set is ignored and the field keeps its
		/// default false.
		/// </summary>
		public FolderNode(NameMapper mapper = null)
		{
			FileFolderNameMapper = mapper;
			IsDirty = false;
			IsSelected = false;
			IsExpanded = false;
			IsParsed = false;
		}
		/// <summary>
		/// Builds a node from a stored folder row by copying its record fields. Parent,
		/// FolderFullName, the mapper and the collections are not taken from the row, and IsParsed
		/// stays false.
		/// </summary>
		public FolderNode(FolderItemModel folder)
		{
			ID = folder.ID;
			ParentID = folder.ParentID;
			FolderName = folder.FolderName;
			Attributes = folder.Attributes;
			FolderSize = folder.FolderSize;
			Date = folder.Date;
			CreationTime = folder.CreationTime;
			LastAccessTime = folder.LastAccessTime;
			LastWriteTime = folder.LastWriteTime;
			SizeInFolder = folder.SizeInFolder;
			FolderFileCount = folder.FolderFileCount;
			FolderFolderCount = folder.FolderFolderCount;
			ErrorFileCount = folder.ErrorFileCount;
			UpdateStatus = folder.UpdateStatus;
		}

		/// <summary>
		/// Share of the parent's size in percent, for a progress-bar column. For example, 250 bytes
		/// in a parent of 1000 gives 25.0.
		/// </summary>
		[DataGridExtension(Header = "{HeaderSizeShare}", Width = 80.0, Format = "{0:F1}", Type = typeof(ProgressBar), SortingPath = "SizeRatio")]
		[System.ComponentModel.DisplayName("サイズ比率")]
		public double SizeRatio
		{
			get
			{
				// The root, or a parent of size zero, yields 0.0 and never divides by zero.
				if ((Parent != null) && (Parent.FolderSize != 0))
				{
					return (((double)this.FolderSize) / ((double)Parent.FolderSize)) * 100.0;
				}
				return 0.0;
			}
			// Values assigned here are discarded; the ratio is always computed from the sizes.
			set
			{
			}
		}

		/// <summary>
		/// Same percentage as SizeRatio, taken over file counts: 3 files in a parent holding 12
		/// gives 25.0.
		/// </summary>
		[DataGridExtension(Header = "{HeaderFileCountShare}", Width = 80.0, Format = "{0:F1}", Type = typeof(ProgressBar), SortingPath = "FileCountRatio")]
		[System.ComponentModel.DisplayName("ファイル数比率")]
		public double FileCountRatio
		{
			get
			{
				if ((Parent != null) && (Parent.FolderFileCount != 0))
				{
					return (((double)this.FolderFileCount) / ((double)Parent.FolderFileCount)) * 100.0;
				}
				return 0.0;
			}
			set
			{
			}
		}

		/// <summary>
		/// Adds size (negative to subtract) atomically to this folder and, by recursion, to every
		/// ancestor. Adding 100 to a grandchild raises its parent and the root by 100 each.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public long AddFolderSize(long size)
		{
			Interlocked.Add(ref _FolderSize, size);
			RaisePropertyChanged("FolderSize");
			if (Parent != null)
			{
				Parent.AddFolderSize(size);
			}
			// Returns this node's own total, read after the add.
			return FolderSize;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public long AddFolderFileCount(long count)
		{
			Interlocked.Add(ref _FolderFileCount, count);
			RaisePropertyChanged("FolderFileCount");
			if (Parent != null)
			{
				Parent.AddFolderFileCount(count);
			}
			return FolderFileCount;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public long AddFolderFolderCount(long count)
		{
			Interlocked.Add(ref _FolderFolderCount, count);
			RaisePropertyChanged("FolderFolderCount");
			if (Parent != null)
			{
				Parent.AddFolderFolderCount(count);
			}
			return FolderFolderCount;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public long AddErrorFile(FileErrorItemModel item, bool cascade = true)
		{
			Interlocked.Add(ref _ErrorFileCount, 1);
			RaisePropertyChanged("ErrorFileCount");
			// With cascading on, every ancestor gets its own copy of the error entry, so each
			// folder's list holds the errors of its whole subtree. Saved lists already hold those
			// copies, so rows read back from a file are added without cascading.
			if (cascade && GlobalOptions.Options.CascadeErrorFiles)
			{
				if (Parent != null)
				{
					FileErrorItemModel temp = new FileErrorItemModel
					{
						ErrorDescription = item.ErrorDescription,
						FileName = item.FileName,
						Attributes = item.Attributes,
						CreationTime = item.CreationTime,
						LastAccessTime = item.LastAccessTime,
						LastWriteTime = item.LastWriteTime,
						FileSize = item.FileSize,
						Date = item.Date,
					};
					// Called with the default cascade of true, so the copy keeps climbing until
					// the root.
					Parent.AddErrorFile(temp);
				}
			}
			// A node whose ErrorFiles was set to null still counts the error but keeps no entry.
			ErrorFiles?.Add(item);
			return ErrorFileCount;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void AddFileTypeCountAndSize(string _extensionT, long _count, long _size)
		{
			if (FileTypeList == null)
			{
				return;
			}
			// Lower-casing before the lookup merges extensions that differ only by case; the
			// parent then receives the already lower-cased form.
			string _extension = _extensionT.ToLower();
			lock (lockObjectCount)
			{
				if (FileTypeList.ContainsKey(_extension))
				{
					FileTypeList[_extension].AddFileTypeCountAndSize(_count, _size);
				}
				else
				{
					string appname = FileExtensions.GetApplicationName(_extension);
					FileListByTypeModel item = new FileListByTypeModel
					{
						ApplicationName = appname,
						FileExtension = _extension,
						FileCount = _count,
						TotalFileSize = _size
					};
					FileTypeList.Add(_extension, item);
				}
			}
			// The notification and the recursive parent call come after the lock is released, so
			// the lock is never held across levels.
			RaisePropertyChanged("FileTypeList");
			if (Parent != null)
			{
				Parent.AddFileTypeCountAndSize(_extension, _count, _size);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void RemoveFileTypeCountAndSize(string _extensionT, long _count, long _size)
		{
			string _extension = _extensionT.ToLower();
			lock (lockObjectCount)
			{
				if ((FileTypeList != null) && (FileTypeList.ContainsKey(_extension)))
				{
					FileTypeList[_extension].RemoveFileTypeCountAndSize(_count, _size);
				}
			}
			RaisePropertyChanged("FileTypeList");

			if (Parent != null)
			{
				Parent.RemoveFileTypeCountAndSize(_extension, _count, _size);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void AddFileCountByDate(FileItemModel item)
		{
			// A null item is ignored at this level, and nothing reaches the ancestors.
			if (item == null)
			{
				return;
			}

			lock (lockObjectDate)
			{
				if (FilesByCreation.ContainsKey(item.CreationTime.ToDateLong()))
				{
					FilesByCreation[item.CreationTime.ToDateLong()].AddFileTypeCountAndSize(1, item.FileSize);
				}
				else
				{
					// A new entry stores only the date part of the timestamp, so the entry stands
					// for a whole day. A null timestamp stores null.
					FilesByCreation.Add(item.CreationTime.ToDateLong(), new FileListByCreationDateModel()
					{
						FileCount = 1,
						TotalFileSize = item.FileSize,
						CreationTime = item.CreationTime?.Date,
					});
				}

				if (FilesByLastAccess.ContainsKey(item.LastAccessTime.ToDateLong()))
				{
					FilesByLastAccess[item.LastAccessTime.ToDateLong()].AddFileTypeCountAndSize(1, item.FileSize);
				}
				else
				{
					FilesByLastAccess.Add(item.LastAccessTime.ToDateLong(), new FileListByLastAccessDateModel()
					{
						FileCount = 1,
						TotalFileSize = item.FileSize,
						LastAccessTime = item.LastAccessTime?.Date,
					});
				}

				if (FilesByLastWrite.ContainsKey(item.LastWriteTime.ToDateLong()))
				{
					FilesByLastWrite[item.LastWriteTime.ToDateLong()].AddFileTypeCountAndSize(1, item.FileSize);
				}
				else
				{
					FilesByLastWrite.Add(item.LastWriteTime.ToDateLong(), new FileListByLastWriteDateModel()
					{
						FileCount = 1,
						TotalFileSize = item.FileSize,
						LastWriteTime = item.LastWriteTime?.Date,
					});
				}
			}
			if (Parent != null)
			{
				Parent.AddFileCountByDate(item);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void RemoveFileCountByDate(FileItemModel item)
		{
			lock (lockObjectDate)
			{
				if (FilesByCreation.ContainsKey(item.CreationTime.ToDateLong()))
				{
					FilesByCreation[item.CreationTime.ToDateLong()].RemoveFileTypeCountAndSize(1, item.FileSize);
				}
				if (FilesByLastAccess.ContainsKey(item.LastAccessTime.ToDateLong()))
				{
					FilesByLastAccess[item.LastAccessTime.ToDateLong()].RemoveFileTypeCountAndSize(1, item.FileSize);
				}
				if (FilesByLastWrite.ContainsKey(item.LastWriteTime.ToDateLong()))
				{
					FilesByLastWrite[item.LastWriteTime.ToDateLong()].RemoveFileTypeCountAndSize(1, item.FileSize);
				}
			}
			if (Parent != null)
			{
				Parent.RemoveFileCountByDate(item);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public async Task<UpdateStatus> UpdateFiles(bool fDiffCheck = false)
		{
			long totalsize = 0;
			long totalupdates = 0;
			// One hash object serves the whole scan; it stays null when the option selects none of
			// the three algorithms.
			System.Security.Cryptography.HashAlgorithm hash = null;
			UpdateStatus status = UpdateStatus.Same;

			var files = Shared.Windows.DirectoryUtil.EnumerateFilesData(FolderFullName, "*", SearchOption.TopDirectoryOnly);

			switch (GlobalOptions.Options.HashArgorithm)
			{
				case HashMethod.MD5:
					hash = new System.Security.Cryptography.MD5CryptoServiceProvider();
					break;
				case HashMethod.SHA1:
					hash = new System.Security.Cryptography.SHA1CryptoServiceProvider();
					break;
				case HashMethod.SHA256:
					hash = new System.Security.Cryptography.SHA256CryptoServiceProvider();
					break;
				default:
					break;
			}

			// A diff pass needs this node to have been scanned before; a node just marked Added has
			// no earlier file list, so it takes the full-scan branch below. One added by an earlier
			// pass has been parsed since and is compared like any other.
			if (fDiffCheck && (UpdateStatus != UpdateStatus.Added || IsParsed))
			{
				// Indexes the files on disk by name so each existing item can be matched with one
				// lookup.
				var filesOnDisk = new SortedList<string, FileData>(files.Count(), new AscendingComparer());
				foreach (var v in files)
				{
					filesOnDisk.Add(v.Name, v);
				}

				// Each existing item is matched by FileName against the disk list. Matched names
				// are removed from filesOnDisk, so only unmatched, newly found files remain after
				// the loop.
				for (int i = 0; i < Files.Count; i++)
				{
					if (filesOnDisk.ContainsKey(Files[i].FileName))
					{
						// ### Item file found
						//
						FileData _file = filesOnDisk[Files[i].FileName];
						FileUpdatedElement toupdate = FileItemModel.CompareFileElements(_file, Files[i]);

						// Bitwise & with the options
						toupdate = toupdate & (FileUpdatedElement)GlobalOptions.Options.CompareElements;
						// A file marked Deleted that is back takes the recovery path even when nothing differs.
						if (toupdate != FileUpdatedElement.None || Files[i].UpdateStatus == UpdateStatus.Deleted)
						{
							if (Files[i].UpdateStatus == UpdateStatus.Deleted)
							{
								// ### File was deleted and is recovered

								Files[i].UpdateStatus &= ~UpdateStatus.Deleted;
								// The recovered file goes back into the date, type, size and count
								// totals from which its deletion took it.
								AddFileCountByDate(Files[i]);
								AddFileTypeCountAndSize(Path.GetExtension(Files[i].FileName), 1, _file.Length);
								totalsize += _file.Length;
								AddFolderFileCount(1);
							}
							else if (toupdate.HasFlag(FileUpdatedElement.Size))
							{
								// ### File only size updated
								// Adjust the cascade size.

								RemoveFileTypeCountAndSize(Path.GetExtension(Files[i].FileName), 1, Files[i].FileSize);
								// Swaps the old size for the new one in both the type totals and
								// totalsize. For example, a file growing from 100 to 150 adds a
								// net 50.
								totalsize -= Files[i].FileSize;
								AddFileTypeCountAndSize(Path.GetExtension(Files[i].FileName), 1, _file.Length);
								totalsize += _file.Length;
							}

							// ### File size is updated or file deleted was recovered
							//
							if (GlobalOptions.Options.HashArgorithm != HashMethod.NA && !string.IsNullOrWhiteSpace(Files[i].HashValue))
							{
								// Hash is evaluated only when the file content is changed.
								using FileStream fs = new FileStream(_file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
								// Hex digest in lower case without separators; the bytes AB 01
								// give "ab01".
								var hc = BitConverter.ToString(hash.ComputeHash(fs)).ToLower().Replace("-", "");
								if (hc != Files[i].HashValue)
								{
									status |= UpdateStatus.Updated;
									toupdate |= FileUpdatedElement.Hash;
									Files[i].HashValue = hc;
								}
							}
							if (GlobalOptions.Options.CheckDigitalSignature)
							{
								string _signer = WinTrust.GetSigner(_file.FullName);
								if (Files[i].Signer != _signer)
								{
									status |= UpdateStatus.Updated;
									toupdate |= FileUpdatedElement.Sign;
									Files[i].Signer = _signer;
								}
							}
							// The item takes the file's current values, so the grid shows them and the
							// next Update compares against them; its day entries move with it.
							RemoveFileCountByDate(Files[i]);
							Files[i].FileSize = _file.Length;
							Files[i].Attributes = _file.Attributes;
							Files[i].CreationTime = _file.CreationTime;
							Files[i].LastAccessTime = _file.LastAccessTime;
							Files[i].LastWriteTime = _file.LastWriteTime;
							AddFileCountByDate(Files[i]);
							Files[i].UpdateStatus = UpdateStatus.Updated;
							Files[i].UpdatedElements = toupdate;
							status |= UpdateStatus.Updated;
						}
						else
						{
							Files[i].UpdateStatus = UpdateStatus.Same;
							Files[i].UpdatedElements = FileUpdatedElement.None;
						}
						// Removing the matched name here is what leaves filesOnDisk holding only
						// new files.
						filesOnDisk.Remove(Files[i].FileName);
					}
					else
					{
						// ### Item file not found (deleted

						if (!Files[i].UpdateStatus.HasFlag(UpdateStatus.Deleted))
						{
							// The item stays in Files with the Deleted flag, so a later pass can
							// find it again and take the recovery path.
							Files[i].UpdateStatus = UpdateStatus.Deleted;
							RemoveFileCountByDate(Files[i]);
							RemoveFileTypeCountAndSize(Path.GetExtension(Files[i].FileName), 1, Files[i].FileSize);
							totalsize -= Files[i].FileSize;
							AddFolderFileCount(-1);
						}
					}
				}

				// ### Remaining item files are newly found
				//
				foreach (FileData file in filesOnDisk.Values)
				{
					FileItemModel item = new FileItemModel();

					if (GlobalOptions.Options.CheckErrors)
					{
						if (file.FullName.Length > GlobalOptions.Options.MaxFileLength)
						{
							FileErrorItemModel error = new FileErrorItemModel()
							{
								ErrorDescription = $"{Properties.Resources.LogPathIsTooLong} ({file.FullName.Length} > {GlobalOptions.Options.MaxFileLength}) : {file}",
								FileName = file.FullName,
								Attributes = file.Attributes,
								CreationTime = file.CreationTime,
								LastAccessTime = file.LastAccessTime,
								LastWriteTime = file.LastWriteTime,
								FileSize = file.Length,
								Date = DateTime.Now,
							};
							AddErrorFile(error);
						}
						int invalidIndex = file.Name.IndexOfAny(GlobalOptions.Options.InvalidCharacterArray);
						if (invalidIndex != -1)
						{
							FileErrorItemModel error = new FileErrorItemModel()
							{
								ErrorDescription = $"{Properties.Resources.LogContainsInvalidCharacter} ({file.Name[invalidIndex]})",
								FileName = file.FullName,
								Attributes = file.Attributes,
								CreationTime = file.CreationTime,
								LastAccessTime = file.LastAccessTime,
								LastWriteTime = file.LastWriteTime,
								FileSize = file.Length,
								Date = DateTime.Now,
							};
							AddErrorFile(error);
						}
					}

					item.Attributes = file.Attributes;
					item.CreationTime = file.CreationTime;
					item.LastAccessTime = file.LastAccessTime;
					item.LastWriteTime = file.LastWriteTime;
					item.FileSize = file.Length;

					item.Date = DateTime.Now;
					item.Folder = this;
					item.UpdateStatus = UpdateStatus.Added;
					if (FileFolderNameMapper == null || !GlobalOptions.Options.AnonymizeFileName)
					{
						item.FileName = file.Name;
					}
					else
					{
						// Generated name: "F" plus one less than the mapper's index, as eight
						// digits. An index of 43 gives "F00000042".
						item.FileName = $"F{FileFolderNameMapper.GetFileNameIndex(file.Name) - 1:D8}";
					}

					AddFileCountByDate(item);
					AddFileTypeCountAndSize(file.Extension, 1, file.Length);
					totalsize += file.Length;
					Files.Add(item);
					status |= UpdateStatus.Added;
				}
				// In this branch totalsize is a net change, not a total, so it is added to
				// SizeInFolder. For example, one file growing by 50 and another of 30 deleted
				// gives +20.
				SizeInFolder += totalsize;
				AddFolderSize(totalsize);
				// filesOnDisk now holds only the newly found files, so its count is exactly the
				// number of files added in this pass.
				AddFolderFileCount(filesOnDisk.Count);
				RaisePropertyChanged("Files");
			}
			else
			{
				// ### All item files are newly found
				//
				Files.Clear();

				foreach (FileData file in files)
				{
					// Only files with at least one attribute bit that is also in the
					// SearchFileType mask are listed; the rest are skipped without an error entry.
					if ((file.Attributes & (FileAttributes)GlobalOptions.Options.SearchFileType) != (FileAttributes)0)
					{
						try
						{
							FileItemModel item = new FileItemModel();

							if (GlobalOptions.Options.CheckErrors)
							{
								if (file.FullName.Length > GlobalOptions.Options.MaxFileLength)
								{
									FileErrorItemModel error = new FileErrorItemModel()
									{
										ErrorDescription = $"{Properties.Resources.LogPathIsTooLong} ({file.FullName.Length} > {GlobalOptions.Options.MaxFileLength})",
										FileName = file.FullName,
										Attributes = file.Attributes,
										CreationTime = file.CreationTime,
										LastAccessTime = file.LastAccessTime,
										LastWriteTime = file.LastWriteTime,
										FileSize = file.Length,
										Date = DateTime.Now,
									};
									AddErrorFile(error);
								}
								int invalidIndex = file.Name.IndexOfAny(GlobalOptions.Options.InvalidCharacterArray);
								if (invalidIndex != -1)
								{
									FileErrorItemModel error = new FileErrorItemModel()
									{
										ErrorDescription = $"{Properties.Resources.LogContainsInvalidCharacter} ({file.Name[invalidIndex]})",
										FileName = file.FullName,
										Attributes = file.Attributes,
										CreationTime = file.CreationTime,
										LastAccessTime = file.LastAccessTime,
										LastWriteTime = file.LastWriteTime,
										FileSize = file.Length,
										Date = DateTime.Now,
									};
									AddErrorFile(error);
								}
							}

							if (GlobalOptions.Options.HashArgorithm != HashMethod.NA)
							{
								using FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
								byte[] hc = hash.ComputeHash(fs);
								item.HashValue = BitConverter.ToString(hc).ToLower().Replace("-", "");
							}
							item.HashArgorithm = GlobalOptions.Options.HashArgorithm;

							if (GlobalOptions.Options.CheckDigitalSignature)
							{
								item.Signer = WinTrust.GetSigner(file.FullName);
							}
							else
							{
								item.Signer = null;
							}

							item.Attributes = file.Attributes;
							item.CreationTime = file.CreationTime;
							item.LastAccessTime = file.LastAccessTime;
							item.LastWriteTime = file.LastWriteTime;
							item.FileSize = file.Length;
							item.Date = DateTime.Now;
							item.Folder = this;
							if (FileFolderNameMapper == null || !GlobalOptions.Options.AnonymizeFileName)
							{
								item.FileName = file.Name;
							}
							else
							{
								item.FileName = $"F{FileFolderNameMapper.GetFileNameIndex(file.Name) - 1:D8}";
							}

							AddFileCountByDate(item);
							AddFileTypeCountAndSize(file.Extension, 1, file.Length);

							totalsize += file.Length;

							// Counted only once the item is built; a file whose build throws is
							// not counted but still sets the Added flag below.
							totalupdates++;
							// New items are marked Added only when the folder itself was just
							// added; otherwise they keep the model's default status.
							if (UpdateStatus == UpdateStatus.Added)
							{
								item.UpdateStatus = UpdateStatus.Added;
							}

							Files.Add(item);
						} 
						catch(Exception ex)
						{
							// A file that cannot be read is listed as an error file rather than dropped silently.
							AddErrorFile(new FileErrorItemModel()
							{
								ErrorDescription = ex.Message,
								FileName = file.FullName,
								Attributes = file.Attributes,
								CreationTime = file.CreationTime,
								LastAccessTime = file.LastAccessTime,
								LastWriteTime = file.LastWriteTime,
								FileSize = file.Length,
								Date = DateTime.Now,
							});
						}
						status |= UpdateStatus.Added;
					}
				}
				// Here totalsize is the whole folder's size, so it replaces SizeInFolder instead
				// of adding to it.
				SizeInFolder = totalsize;
				AddFolderSize(totalsize);
				AddFolderFileCount(totalupdates);
				RaisePropertyChanged("Files");
			}
			// Disposes the shared hash object only when an algorithm was chosen.
			if (GlobalOptions.Options.HashArgorithm != HashMethod.NA)
			{
				hash.Dispose();
			}
			return status;
		}

		/// <summary>
		/// Assigns IDs across the tree before it is saved. Each ref counter is shared by the whole
		/// walk, so IDs within a category never repeat, and files, errors and list entries get the
		/// FolderID of their node.
		/// </summary>
		public static void NumberingIDs(FolderNode node, ref long folderid, ref long fileid, ref long errorfileid,
			ref long creationid, ref long lastaccessid, ref long lastwriteid, ref long filetypeid)
		{
			// Only a node with no parent ID takes a folder ID here; every other node already got
			// one while its parent numbered its children.
			if (node.ParentID == 0)
			{
				node.ID = folderid++;
			}
			for (int i = 0; i < node.Files.Count; i++)
			{
				node.Files[i].ID = fileid++;
				node.Files[i].FolderID = node.ID;
			}
			for (int i = 0; i < node.ErrorFiles.Count; i++)
			{
				node.ErrorFiles[i].ID = errorfileid++;
				node.ErrorFiles[i].FolderID = node.ID;
			}
			for (int i = 0; i < node.FilesByCreation.Count; i++)
			{
				// SortedList values are visited in key order, so these IDs follow the order of the
				// date keys.
				node.FilesByCreation.Values[i].ID = creationid++;
				node.FilesByCreation.Values[i].FolderID = node.ID;
			}
			for (int i = 0; i < node.FilesByLastAccess.Count; i++)
			{
				node.FilesByLastAccess.Values[i].ID = lastaccessid++;
				node.FilesByLastAccess.Values[i].FolderID = node.ID;
			}
			for (int i = 0; i < node.FilesByLastWrite.Count; i++)
			{
				node.FilesByLastWrite.Values[i].ID = lastwriteid++;
				node.FilesByLastWrite.Values[i].FolderID = node.ID;
			}
			for (int i = 0; i < node.FileTypeList.Count; i++)
			{
				node.FileTypeList.Values[i].ID = filetypeid++;
				node.FileTypeList.Values[i].FolderID = node.ID;
			}
			// All children of a node are numbered before any is descended into, so siblings get
			// consecutive IDs. With a root of 1 and children A and B, A and B get 2 and 3, A's
			// children 4 and 5, and B's child 6.
			for (int i = 0; i < node.Children.Count; i++)
			{
				node.Children[i].ParentID = node.ID;
				node.Children[i].ID = folderid++;
			}
			for (int i = 0; i < node.Children.Count; i++)
			{
				NumberingIDs(node.Children[i], ref folderid, ref fileid, ref errorfileid, ref creationid, ref lastaccessid, ref lastwriteid, ref filetypeid);
			}
		}
	}
}
