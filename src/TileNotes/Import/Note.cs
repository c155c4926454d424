/*
 * Reads a list of notes from Notes.xml in isolated storage and deserializes it with
 * DataContractSerializer as an ObservableCollection of this Note contract.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.IO.IsolatedStorage;

namespace MelveNia.TileNotes
{
	[DataContract]
	public class Note
	{
		[DataMember]
		public int Id { get; set; }
		[DataMember]
		public string Text { get; set; }
		[DataMember]
		public DateTime? PostedDate { get; set; }

		public static IEnumerable<Note> GetNotes()
		{
			IEnumerable<Note> results = null;

			using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (iso.FileExists("Notes.xml"))
				{
					using (var stream = iso.OpenFile("Notes.xml", FileMode.Open, FileAccess.Read))
					{
						var serializer = new DataContractSerializer(typeof(ObservableCollection<Note>));
						results = (IEnumerable<Note>)serializer.ReadObject(stream);
					}
				}
			}

			// Returns null rather than an empty sequence when Notes.xml does not exist, so callers
			// must check for null before enumerating.
			return results;
		}
	}
}
