/*
 * Models a tree of properties in which each node has an alphanumeric ID, an optional label, an
 * ordered child list and a Changed event. A node subscribes to each child it adopts, so a child's
 * change is raised again as the parent's own Changed. Nodes are addressed by colon-joined ID
 * paths: GetIdPath and BuildIdPath produce them and FindByFullId resolves them. UpdateFrom and
 * ReadFrom copy values into an existing tree by matching child IDs, with notifications suppressed
 * so the parent raises one Changed at the end rather than one per child. Children must be detached
 * through RemoveChild, RemoveChildAt or ClearChildren so that the parent's listener is dropped
 * with them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


using OloLocalize;
namespace App.Ui
{
	/// <summary>
	/// Tree node holding an ID, a label, child nodes and change listeners, with ID rules that
	/// depend on whether the node is a HistoryLevel or a NodeList.
	/// </summary>
	internal class AbstractProperty : IDisposable
	{
		/// <summary>
		/// Handlers for this node's Changed event, changed only inside the synchronized
		/// AddChangedListener and RemoveChangedListener.
		/// </summary>
		private EventHandler changed;

		/// <summary>
		/// Alphanumeric key used by path lookup, UpdateFrom matching, serialized block names and
		/// the duplicate check in InsertChild; set to null by Dispose.
		/// </summary>
		private string id;

		/// <summary>
		/// Optional; it stays null when the two-argument constructor is used.
		/// </summary>
		private string label;

		/// <summary>
		/// Ordered child list; every child that InsertChild added here has OnChildChanged
		/// registered on its Changed event.
		/// </summary>
		private List<AbstractProperty> children;

		/// <summary>
		/// While true, a child's change is only recorded in changePending instead of being raised.
		/// </summary>
		private bool notificationsSuppressed;

		/// <summary>
		/// Records that a child changed while notifications were suppressed, so that
		/// ResumeNotifications(true) knows whether to raise.
		/// </summary>
		protected bool changePending;

		/// <summary>
		/// History manager that NotifyOwner reports to; may be null.
		/// </summary>
		protected HistoryManager owner;

		/// <summary>
		/// Validates the ID before storing anything, so a rejected ID leaves no partly built node.
		/// </summary>
		public AbstractProperty(string pID, string pLabel, HistoryManager pOwner)
		{
			if (string.IsNullOrEmpty(pID))
			{
				throw new ArgumentError(Translations.InternalError, "The pID argument cannot be null or empty.", 54,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLONgFhZnkonhaDbcGKcmyBdiwRHoTIAKcHecAglBNzqNKbTTAGBntfwIDZcBAtqxWCLVQzrIGHLMFbJhqmMPYqiKHnDYgIeYQVMWapFMzHaAqTneuiOLOXXX");
			}
			for (int i = 0; i < pID.Length; i++)
			{
				char c = pID[i];
				// Checks each character against the ASCII letters and digits only: "Size2" passes,
				// while "size_2" or an accented letter throws at the first offending character.
				if ("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(c) == -1)
				{
					throw new ArgumentError(Translations.InternalError, "The pID argument must only contains alphanumerical chars.", 62,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLONgFhZnkonhaDbcGKcmyBdiwRHoTIAKcHecAglBNzqNKbTTAGBntfwIDZcBAtqxWCLVQzrIGHLMFbJhqmMPYqiKHnDYgIeYQVMWapFMzHaAqTneuiOLOXXX");
				}
			}
			owner = pOwner;
			id = pID;
			label = pLabel;
			children = new List<AbstractProperty>();
		}

		/// <summary>
		/// Same ID checks as the three-argument constructor, but the label is left null.
		/// </summary>
		public AbstractProperty(string pID, HistoryManager pOwner)
		{
			if (string.IsNullOrEmpty(pID))
			{
				throw new ArgumentError(Translations.InternalError, "The pID argument cannot be null or empty.", 27,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOPRNxVApERemZfKDBdrARyPYwEgblvkmEMiQMJiDVlFffooeiyadEytLrDpEFSGsziypkcMNjQnnHUtGWIbwFvxdLuOLOXXX");
			}
			for (int i = 0; i < pID.Length; i++)
			{
				char c = pID[i];
				if ("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(c) == -1)
				{
					throw new ArgumentError(Translations.InternalError, "The pID argument must only contains alphanumerical chars.", 35,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLOPRNxVApERemZfKDBdrARyPYwEgblvkmEMiQMJiDVlFffooeiyadEytLrDpEFSGsziypkcMNjQnnHUtGWIbwFvxdLuOLOXXX");
				}
			}
			owner = pOwner;
			id = pID;
			children = new List<AbstractProperty>();
		}

		/// <summary>
		/// Deep copy of the ID, the label and, recursively, the children; the copy has no owner and
		/// no listeners of its own.
		/// </summary>
		public virtual AbstractProperty Clone()
		{
			AbstractProperty clone = new AbstractProperty(id, null);
			if (label != null)
			{
				clone.label = label;
			}
			clone.owner = null;
			if (children != null)
			{
				using (List<AbstractProperty>.Enumerator enumerator = children.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						List<AbstractProperty> cloneChildren = clone.children;
						do
						{
							// Cloned children are added straight to the list rather than through
							// InsertChild, so the copy is not subscribed to their Changed events.
							cloneChildren.Add(enumerator.Current.Clone());
						} while (enumerator.MoveNext());
					}
				}
			}
			return clone;
		}

		/// <summary>
		/// Copies values from a tree with the same shape: the IDs must match, and each child of
		/// pFrom is matched by ID and updated recursively. Children that exist only in this tree
		/// are left as they are.
		/// </summary>
		public virtual void UpdateFrom(AbstractProperty pFrom)
		{
			if (pFrom == null)
			{
				throw new NullArgumentError(Translations.InternalError, "The argument pFrom cannot be null.", 452,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOlugzdtphEWliXeCWplvFwJwBrgMxBeRYzSsSdjaDMAlvyVzZbJYDqjTFUthoHUKAGdUktpsgCeGeubupteZbJVCVKOLOXXX");
			}
			if (id != pFrom.id)
			{
				throw new ArgumentError(Translations.InternalError, string.Format("The ID of the parameter pFrom is '{0}' while expecting '{1}'", pFrom.id, id), 459,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOlugzdtphEWliXeCWplvFwJwBrgMxBeRYzSsSdjaDMAlvyVzZbJYDqjTFUthoHUKAGdUktpsgCeGeubupteZbJVCVKOLOXXX");
			}
			// While suppressed, child updates only set changePending; ResumeNotifications(true)
			// then raises a single Changed for the whole update instead of one per child, also
			// when a missing child ends the update with an error.
			notificationsSuppressed = true;
			try
			{
				foreach (AbstractProperty fromChild in pFrom.children)
				{
					bool found = false;
					foreach (AbstractProperty child in children)
					{
						if (fromChild.id == child.id)
						{
							child.UpdateFrom(fromChild);
							found = true;
							break;
						}
					}
					// A child of pFrom with no match throws at that point, after the earlier
					// children have already been updated.
					if (!found)
					{
						throw new ArgumentError(Translations.InternalError, string.Format("The child property ID '{0}' of the parameter pFrom was not found", fromChild.id), 489,
							"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
							"XXXOLOlugzdtphEWliXeCWplvFwJwBrgMxBeRYzSsSdjaDMAlvyVzZbJYDqjTFUthoHUKAGdUktpsgCeGeubupteZbJVCVKOLOXXX");
					}
				}
			}
			finally
			{
				ResumeNotifications(true);
			}
		}

		/// <summary>
		/// Inserting at children.Count puts the child at the end.
		/// </summary>
		public virtual void Append(AbstractProperty pChild)
		{
			InsertChild(pChild, children.Count);
		}

		/// <summary>
		/// Adds a child at pIndex after rejecting null, an index out of range, reserved IDs and
		/// duplicates; on success the parent starts listening to the child's Changed event.
		/// </summary>
		public void InsertChild(AbstractProperty pChild, int pIndex)
		{
			if (pChild == null)
			{
				throw new NullArgumentError(Translations.InternalError, "The pChild argument cannot be null.", 136,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
			}
			// The valid range includes Count itself: with 3 children, indexes 0 to 3 are accepted
			// and 3 appends.
			if (pIndex < 0 || pIndex > children.Count)
			{
				throw new IndexOutOfRangeError(Translations.InternalError, "The argument pIndex is less than 0 or is greater than the number of child properties.", 141,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
			}
			// The History IDs are reserved under every parent except a HistoryLevel, which is the
			// only node type allowed to hold them.
			if (!(this is HistoryLevel))
			{
				if (pChild.id.Equals("HyChgedID"))
				{
					throw new ArgumentError(Translations.InternalError, "The pID cannot be equal to the reserved ID: 'HyChgedID'.", 149,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
				}
				if (pChild.id.Equals("HyCat"))
				{
					throw new ArgumentError(Translations.InternalError, "The pID cannot be equal to the reserved ID: 'HyCat'.", 153,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
				}
				if (pChild.id.Equals("HyUser"))
				{
					throw new ArgumentError(Translations.InternalError, "The pID cannot be equal to the reserved ID: 'HyUser'.", 157,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
				}
				if (pChild.id.Equals("HyDT"))
				{
					throw new ArgumentError(Translations.InternalError, "The pID cannot be equal to the reserved ID: 'HyDT'.", 161,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
				}
				if (pChild.id.Equals("HyCom"))
				{
					throw new ArgumentError(Translations.InternalError, "The pID cannot be equal to the reserved ID: 'HyCom'.", 165,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
				}
				if (pChild.id.Equals("HyMInf"))
				{
					throw new ArgumentError(Translations.InternalError, "The pID cannot be equal to the reserved ID: 'HyMInf'.", 169,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
				}
			}
			// The same instance is always refused; a repeated ID is refused too, except under a
			// NodeList, whose children may share IDs.
			using (List<AbstractProperty>.Enumerator enumerator = children.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AbstractProperty child = enumerator.Current;
					if (pChild == child)
					{
						throw new ArgumentError(Translations.InternalError, "The pChild property is already in the child list.", 179,
							"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
							"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
					}
					if (!(this is NodeList))
					{
						if (pChild.id == child.id)
						{
							throw new ArgumentError(Translations.InternalError, "A child property with the same ID than argument pChild already exists.", 206,
								"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
								"XXXOLOgckrkymgGvaDRMNdVlVjCevuTvsIEnnXCdfFoRhKUvvtvdqgkItTSvExeUCRVZWwyXReiefTjcfuqAqJWOGcGsOLOXXX");
						}
					}
				}
			}
			children.Insert(pIndex, pChild);
			// The listener is registered only after the insert succeeds. The remove methods pass a
			// new delegate for the same method and target, which delegate equality matches.
			pChild.AddChangedListener(new EventHandler(OnChildChanged));
		}

		/// <summary>
		/// Unlike InsertChild, the valid range here excludes Count: with 3 children, only indexes 0
		/// to 2 are accepted.
		/// </summary>
		public void RemoveChildAt(int pIndex)
		{
			if (pIndex < 0 || pIndex >= children.Count)
			{
				throw new IndexOutOfRangeError(Translations.InternalError, "The argument pIndex is less than 0 or is greater or equal than the number of child properties.", 259,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOsVItBYCtMqTRBkjHqeKDTsEjXxPzvJELOabCcUnRuCiGJcNwxpwPHLdVxPfOLOXXX");
			}
			children[pIndex].RemoveChangedListener(new EventHandler(OnChildChanged));
			children.RemoveAt(pIndex);
		}

		/// <summary>
		/// Matches by reference, not by ID, and throws if the instance is not a direct child.
		/// </summary>
		public virtual void RemoveChild(AbstractProperty pChild)
		{
			if (pChild == null)
			{
				throw new NullArgumentError(Translations.InternalError, "The pChild argument cannot be null.", 227,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOIZjyvBuGPhsDXJuZgZGRQiZmZAxGKqdNlISTxULNCyrOPxllUneKEswRkrapiCsrDgueIlTFeYCrooLcQDOLOXXX");
			}
			for (int i = 0; i < children.Count; i++)
			{
				if (pChild == children[i])
				{
					pChild.RemoveChangedListener(new EventHandler(OnChildChanged));
					children.RemoveAt(i);
					return;
				}
			}
			throw new ArgumentError(Translations.InternalError, "The pChild argument was not found in the child property list.", 247,
				"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
				"XXXOLOIZjyvBuGPhsDXJuZgZGRQiZmZAxGKqdNlISTxULNCyrOPxllUneKEswRkrapiCsrDgueIlTFeYCrooLcQDOLOXXX");
		}

		/// <summary>
		/// Unsubscribes from every child before emptying the list; the children themselves are not
		/// disposed.
		/// </summary>
		public virtual void ClearChildren()
		{
			using (List<AbstractProperty>.Enumerator enumerator = children.GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					do
					{
						enumerator.Current.RemoveChangedListener(new EventHandler(OnChildChanged));
					} while (enumerator.MoveNext());
				}
			}
			children.RemoveRange(0, children.Count);
		}

		public virtual int GetChildCount()
		{
			return children.Count;
		}

		public AbstractProperty GetChild(int pIndex)
		{
			if (pIndex < 0 || pIndex >= children.Count)
			{
				throw new IndexOutOfRangeError(Translations.InternalError, "The argument pIndex is less than 0 or is greater or equal than the number of child properties.", 277,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOpFtRWEYrDQwzUwijfdYhBIzsZzMgWKjRNPgVmnGZlCeDdHCHyQMiSrGfbLjJNBePtmtbovIVUnadjOLOXXX");
			}
			return children[pIndex];
		}

		/// <summary>
		/// Depth-first search that returns the colon-joined ID path from this node down to pChild,
		/// or null when pChild is not below it. For A with child B, which has child C,
		/// A.BuildIdPath(C, 0) returns "A:B:C".
		/// </summary>
		public string BuildIdPath(AbstractProperty pChild, int pDepth)
		{
			// Shared counter across all instances, incremented on each call, including each
			// recursive call.
			AbstractProperty.buildIdPathCalls++;
			if (this == pChild)
			{
				return id;
			}
			// PropertyBase nodes are treated as leaves, so the search never goes into their
			// children.
			if (!(this is PropertyBase))
			{
				// The depth is only passed down the recursion and does not affect the result.
				int childDepth = pDepth + 1;
				foreach (AbstractProperty child in children)
				{
					string childPath = child.BuildIdPath(pChild, childDepth);
					if (childPath != null)
					{
						return id + ":" + childPath;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the path of pChild relative to this node, without this node's own ID. For root R
		/// with child B, which has child C, R.GetIdPath(C) is "B:C", and R.FindByFullId("B:C")
		/// resolves it back.
		/// </summary>
		public virtual string GetIdPath(AbstractProperty pChild)
		{
			if (pChild == null)
			{
				throw new NullArgumentError(Translations.InternalError, "The argument pChild cannot be null.", 313,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOSlDNMLUydzFhOYEBaIqeZnFyJfvclNnsdxmKZAHDoFCesfyKLFBqNPnYBfHSVffSNgjoucQNUgbuGGLJPjJvihfXGnozhAOLOXXX");
			}
			string path = null;
			if (!(this is PropertyBase))
			{
				// All children are searched, and the path from the last child that finds pChild is
				// kept. pChild equal to this node, or this being a PropertyBase, ends in the
				// not-found error below.
				foreach (AbstractProperty child in children)
				{
					string childPath = child.BuildIdPath(pChild, 0);
					if (childPath != null)
					{
						path = childPath;
					}
				}
			}
			if (path == null)
			{
				throw new ArgumentError(Translations.InternalError, "The argument pChild was not found in property tree.", 336,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLOSlDNMLUydzFhOYEBaIqeZnFyJfvclNnsdxmKZAHDoFCesfyKLFBqNPnYBfHSVffSNgjoucQNUgbuGGLJPjJvihfXGnozhAOLOXXX");
			}
			return path;
		}

		/// <summary>
		/// Resolves one path segment per call: "B:C" looks up child "B" and then asks it for "C".
		/// </summary>
		public virtual AbstractProperty FindByFullId(string pFullID)
		{
			if (string.IsNullOrEmpty(pFullID))
			{
				throw new ArgumentError(Translations.InternalError, "The pFullID argument cannot be null or empty.", 379,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLONHUdLIkqwFhkGyOdvJYjPdTiLxKcVLElmPCRMTaMIFYTRjMTkyubpVSrKWzLvQeKbSoVJIcHxEfvPHzLBlVJmJWkpcqUmWvOPdLSsKYAOLOXXX");
			}
			// Splits at the first colon only. "B:" throws as badly formed, while ":C" yields an
			// empty child ID that matches nothing and throws as not found.
			int colon = pFullID.IndexOf(":");
			string childFullID;
			string childId;
			if (colon != -1)
			{
				if (colon == pFullID.Length - 1)
				{
					throw new ArgumentError(Translations.InternalError, "The pFullID argument is badly formed.", 391,
						"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
						"XXXOLONHUdLIkqwFhkGyOdvJYjPdTiLxKcVLElmPCRMTaMIFYTRjMTkyubpVSrKWzLvQeKbSoVJIcHxEfvPHzLBlVJmJWkpcqUmWvOPdLSsKYAOLOXXX");
				}
				childId = pFullID.Substring(0, colon);
				childFullID = pFullID.Substring(colon + 1);
			}
			else
			{
				childId = pFullID;
				childFullID = null;
			}
			AbstractProperty foundChild = null;
			if (!(this is PropertyBase))
			{
				// Takes the first child with the matching ID, which matters under a NodeList where
				// IDs may repeat.
				using (List<AbstractProperty>.Enumerator enumerator = children.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						AbstractProperty item = enumerator.Current;
						if (!(item.id == childId))
						{
							continue;
						}
						foundChild = item;
						break;
					}
				}
			}
			if (foundChild == null)
			{
				throw new ArgumentError(Translations.InternalError, "The parameter pFullID was not found in the property tree.", 422,
					"XXXOLOTAkycLfHMxWgsfQOLOXXX", "Wed Jul 24 15:14:38 2019",
					"XXXOLONHUdLIkqwFhkGyOdvJYjPdTiLxKcVLElmPCRMTaMIFYTRjMTkyubpVSrKWzLvQeKbSoVJIcHxEfvPHzLBlVJmJWkpcqUmWvOPdLSsKYAOLOXXX");
			}
			if (childFullID != null)
			{
				return foundChild.FindByFullId(childFullID);
			}
			return foundChild;
		}

		/// <summary>
		/// Raises Changed at once and clears the pending flag, or, while suppressed, just records
		/// that a change is pending.
		/// </summary>
		private void OnChildChanged(object sender, EventArgs e)
		{
			if (!notificationsSuppressed)
			{
				RaiseChanged();
				changePending = false;
				return;
			}
			changePending = true;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddChangedListener(EventHandler pHandler)
		{
			changed += pHandler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveChangedListener(EventHandler pHandler)
		{
			changed -= pHandler;
		}

		protected virtual void RaiseChanged()
		{
			// The delegate is copied to a local so that a concurrent listener removal cannot make
			// it null between the check and the call.
			EventHandler eventHandler = changed;
			EventArgs e = new EventArgs();
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		public void SuppressNotifications()
		{
			notificationsSuppressed = true;
		}

		/// <summary>
		/// With pEmitEvent false, a pending change stays recorded and is raised together with the
		/// next child change.
		/// </summary>
		public void ResumeNotifications(bool pEmitEvent)
		{
			notificationsSuppressed = false;
			if (pEmitEvent && changePending)
			{
				if (!notificationsSuppressed)
				{
					RaiseChanged();
					changePending = false;
					return;
				}
				changePending = true;
			}
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Writes this node as a block named by its ID around the blocks of its visitable children,
		/// keeping pFile's NestingDepth one deeper while inside.
		/// </summary>
		public virtual void Visit(TextFileSerializer pFile)
		{
			pFile.NestingDepth++;
			pFile.WriteBlockStart(id);
			using (List<AbstractProperty>.Enumerator enumerator = GetVisitableChildren().GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					do
					{
						enumerator.Current.Visit(pFile);
					} while (enumerator.MoveNext());
				}
			}
			pFile.WriteBlockEnd(id);
			pFile.NestingDepth--;
		}

		/// <summary>
		/// Reads back what Visit wrote: each child block of pElement goes to the child with the
		/// same ID, looked up among the children first and then among those Visit writes. Children
		/// the file lacks keep their values, and blocks with an unknown ID are skipped.
		/// </summary>
		public virtual void ReadFrom(TextFileSerializer pFile, PropertyElement pElement)
		{
			// Suppression makes the children read below add up to a single Changed from
			// ResumeNotifications at the end.
			notificationsSuppressed = true;
			foreach (PropertyElement element in pFile.ReadDataContent(pElement, false))
			{
				string childId = pFile.ReadId(element);
				AbstractProperty found = children.Find(c => c.id == childId);
				if (found == null)
				{
					found = GetVisitableChildren().Find(c => c.id == childId);
				}
				if (found != null)
				{
					found.ReadFrom(pFile, element);
				}
			}
			ResumeNotifications(true);
		}

		/// <summary>
		/// Children that Visit writes and ReadFrom searches second; subclasses can override this to
		/// serialize a different list.
		/// </summary>
		protected virtual List<AbstractProperty> GetVisitableChildren()
		{
			return children;
		}

		/// <summary>
		/// Returns whether an owner existed and received the node through SaveProperty.
		/// </summary>
		public virtual bool NotifyOwner()
		{
			HistoryManager history = owner;
			if (history != null)
			{
				history.SaveProperty(this);
				return true;
			}
			return false;
		}

		public static void Placeholder(AbstractProperty pFrom)
		{
		}

		public string GetId()
		{
			return id;
		}

		public string GetLabel()
		{
			return label;
		}

		/// <summary>
		/// Detaches the children's listeners before dropping the references; afterwards the child
		/// list is null, so methods that use it throw a NullReferenceException.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearChildren();
				id = null;
				owner = null;
				children = null;
			}
		}

		/// <summary>
		/// Standard dispose pattern, which also skips finalization.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private static int buildIdPathCalls;
	}
}
