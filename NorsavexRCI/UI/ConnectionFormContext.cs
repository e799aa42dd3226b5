/*
 * Backs the connection window as a bindable state and event-handler object. It exposes local and
 * remote ids, passwords, license text and command-enabled flags as change-notifying properties,
 * and turns user actions into protocol messages passed to the sendMessage delegate. Setting
 * Identificator, RemoteIdentificator or SelectedNode recomputes the readiness of the
 * remote-control and file-transfer commands and the Can* flags of the address-book commands.
 * Address-book edits act on the shared AddressBook instance, end with AddressBook.Save, and report
 * contact ids entering or leaving the book through addressBookChanged. The tree mouse handlers
 * share the pin field to start drag-and-drop moves, which CanDrop limits, and collapsing one side
 * panel hides the other panel's collapse control.
 */
namespace Norsavex.RCI.UI
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Norsavex.ComponentModel;
	using Norsavex.RCI.Protocol;
	using Norsavex.Windows.Forms;
	using Norsavex.Collections.Generic;
	using Norsavex.RCI.Configuration;
	using Norsavex.RCI.ApplicationService;
	using Message = Norsavex.RCI.Protocol.Message;
	using TreeView = Norsavex.Windows.Forms.TreeView;

	sealed class ConnectionFormContext : NotifyPropertyChangedImpl
	{
		/// <summary>
		/// Every protocol message this class sends goes through this delegate, including the one
		/// handed to OrderManager.Exec.
		/// </summary>
		readonly Action<Message> sendMessage;
		/// <summary>
		/// Both command controllers come from ICommandControllerManager, and
		/// UpdateRemoteConnectState sets their IsReady from one shared condition.
		/// </summary>
		readonly ICommandController remoteConnect;
		readonly ICommandController fileTransferConnect;
		/// <summary>
		/// The history passed to the constructor is copied into this list, which History exposes
		/// typed as object.
		/// </summary>
		readonly ObservableList<int> history;
		readonly IServiceProvider serviceProvider;
		/// <summary>
		/// Called with true for contact ids that entered the address book and with false for ids
		/// that left it, as the add, edit and delete handlers show.
		/// </summary>
		readonly Action<int[], bool> addressBookChanged;
		readonly Options config;
		readonly CommandLineArguments cmd;
		readonly UIOptions uiOptions;

		/// <summary>
		/// Starts at the same resource placeholder that CoercePermanentPasswordValue substitutes
		/// for null or empty input.
		/// </summary>
		private string permanentPassword = ConnectFormResources.PermanentPasswordIsEmpty;
		private string remotePassword = string.Empty;

		/// <summary>
		/// The PropertyChangedEventArgs instances are static, so each notification reuses one
		/// cached object per property instead of allocating a new one.
		/// </summary>
		private static readonly PropertyChangedEventArgs CanUpdateChangedEventArgs = new PropertyChangedEventArgs("CanUpdate");

		private bool canUpdate;

		private static readonly PropertyChangedEventArgs CommandServiceCaptionChanged = new PropertyChangedEventArgs("CommandServiceCaption");

		private string commandServiceCaption = null;

		/// <summary>
		/// Read once in the constructor from AppServiceManager.GetControlInfo and never changed
		/// afterwards.
		/// </summary>
		private readonly bool canInstallService;

		private static readonly PropertyChangedEventArgs ServiceInstalledChanged = new PropertyChangedEventArgs("ServiceInstalled");

		private bool serviceInstalled = false;

		private static readonly PropertyChangedEventArgs IdentificatorChanged = new PropertyChangedEventArgs("Identificator");

		/// <summary>
		/// Stays null until the local id is assigned; while it is null every Can*Core check returns
		/// false, so all address-book commands are disabled.
		/// </summary>
		private int? identificator = null;

		private static readonly PropertyChangedEventArgs PasswordChanged = new PropertyChangedEventArgs("Password");

		private string password = null;

		private static readonly PropertyChangedEventArgs PermanentPasswordChanged = new PropertyChangedEventArgs("PermanentPassword");

		private static readonly PropertyChangedEventArgs RemoteIdentificatorChanged = new PropertyChangedEventArgs("RemoteIdentificator");

		private int? remoteIdentificator = null;

		private static readonly PropertyChangedEventArgs RemotePasswordChanged = new PropertyChangedEventArgs("RemotePassword");

		private static readonly PropertyChangedEventArgs RemoteControlStatusChanged = new PropertyChangedEventArgs("RemoteControlStatus");

		private string remoteControlStatus = null;

		public static IFormatter IdentifierFormatter { get; } = new IdentifierFormatter();

		public IImageProvider AddressBookImageProvider { get; } = new AddressBookImageProvider();

		private static readonly PropertyChangedEventArgs SelectedNodeChangedEventArgs = new PropertyChangedEventArgs("SelectedNode");

		private static readonly PropertyChangedEventArgs CanAddFolderChangedEventArgs = new PropertyChangedEventArgs("CanAddFolder");

		private static readonly PropertyChangedEventArgs CanNodeEditChangedEventArgs = new PropertyChangedEventArgs("CanNodeEdit");

		private static readonly PropertyChangedEventArgs CanNodeDeleteChangedEventArgs = new PropertyChangedEventArgs("CanNodeDelete");

		private static readonly PropertyChangedEventArgs CanAddContactChangedEventArgs = new PropertyChangedEventArgs("CanAddContact");

		private static readonly PropertyChangedEventArgs CanAddContactExChangedEventArgs = new PropertyChangedEventArgs("CanAddContactEx");

		private Node selectedNode = null;

		private bool canAddFolder = false;
		private bool canNodeEdit = false;
		private bool canNodeDelete = false;
		private bool canAddContact = false;
		private bool canAddContactEx = false;

		/// <summary>
		/// Location of the last left-button press in the address tree, or null when no drag is
		/// pending; OnAddressTreeMouseMove only starts a drag while it is set.
		/// </summary>
		private Point? pin = null;

		/// <summary>
		/// Both flags start false, so when the constructor assigns the saved values through the
		/// setters, a saved true counts as a change and updates the opposite collapse control.
		/// </summary>
		private bool leftCollapsed = false;
		private bool rightCollapsed = false;

		private static readonly EventKey LeftCollapseVisibleChangedEventKey = new EventKey(nameof(LeftCollapseVisibleChanged));

		private bool leftCollapseVisible = true;

		private static readonly EventKey RightCollapseVisibleChangedEventKey = new EventKey(nameof(RightCollapseVisibleChanged));

		private bool rightCollapseVisible = true;

		/// <summary>
		/// uiOptions must be stored before LeftCollapsed and RightCollapsed are set, because those
		/// setters write back to it. Both command controllers must exist before
		/// UpdateRemoteConnectState runs, because it dereferences them.
		/// </summary>
		public ConnectionFormContext(CommandLineArguments cmd, Options config, IServiceProvider serviceProvider, Action<Message> sendMessage,
			IEnumerable<int> history, Action<int[], bool> addressBookChanged, UIOptions uiOptions)
		{
			this.uiOptions = uiOptions;
			this.cmd = cmd;
			this.config = config;
			this.serviceProvider = serviceProvider;
			this.sendMessage = sendMessage;
			this.addressBookChanged = addressBookChanged;

			this.LeftCollapsed = this.uiOptions.LeftPanelCollapsed;
			this.RightCollapsed = this.uiOptions.RightPanelCollapsed;

			(canInstallService, serviceInstalled, var _) = AppServiceManager.GetControlInfo();
			// Assigned to the field rather than the property, so no change notification is raised
			// during construction.
			commandServiceCaption = this.GetInstallCommandCaption();

			var commandController = ServiceProvider.GetService<ICommandControllerManager>(serviceProvider);

			// Each command id is bound to its exec callback; the returned controllers are kept so
			// that their IsReady can be toggled later.
			remoteConnect = commandController.InitCommandController(AppCommands.RemoteControl, this.ExecRemoteConnect);
			fileTransferConnect = commandController.InitCommandController(AppCommands.FileTransfer, this.ExecFileTransferConnect);

			this.history = new ObservableList<int>(history);

			// Sets the initial command states; with no remote id yet, both connect commands start
			// not ready.
			this.UpdateRemoteConnectState();
			this.UpdateNodeCommandsStates();
		}

		public string ConnectionFormTitle
			=> ConnectFormResources.FormTitle.Fmt(Tools.GetVersion(typeof(Program)));

		public string Version
			=> $"{RESX.VersionCaption}: {Tools.GetVersion(typeof(Program))}";

		public bool CanUpdate
		{
			get => this.canUpdate;
			// Set stores the value using the given comparer and returns whether it changed; other
			// setters in this class use that result to decide whether follow-up work is needed.
			set => this.Set(ref this.canUpdate, value, Comparand.Compare, CanUpdateChangedEventArgs);
		}

		/// <summary>
		/// Only sends a GetClient request; no local state changes here.
		/// </summary>
		public void OnUpdateApp(object sender, EventArgs e)
		{
			sendMessage(new GetClient());
		}

		public string CommandServiceCaption
		{
			get => commandServiceCaption;

			private set => this.Set(ref commandServiceCaption, value, Comparand.CompareString, CommandServiceCaptionChanged);
		}

		public bool CanInstallService => canInstallService;

		public bool ServiceInstalled
		{
			get => serviceInstalled;
			set
			{
				// The caption is recomputed only when the installed flag actually changes.
				if (this.Set(ref serviceInstalled, value, Comparand.Compare, ServiceInstalledChanged))
					CommandServiceCaption = this.GetInstallCommandCaption();
			}
		}

		private string GetInstallCommandCaption()
		{
			return this.serviceInstalled ? RESX.UninstallServiceCommandCaption : RESX.InstallServiceCommandCaption;
		}

		/// <summary>
		/// Does nothing unless service control is allowed. After the install or uninstall call
		/// returns, ServiceInstalled is inverted, and its setter then swaps the caption.
		/// </summary>
		public void OnInstallService(object sender, EventArgs e)
		{
			if (this.CanInstallService)
			{
				if (this.ServiceInstalled)
					AppServiceManager.UninstallControlService();
				else
					AppServiceManager.InstallControlService(cmd);
				this.ServiceInstalled = !this.ServiceInstalled;
			}
		}

		public int? Identificator
		{
			get => identificator;
			set
			{
				// A new local id changes connect readiness, because the remote id must differ from
				// it, and changes every Can* flag, because each requires a local id.
				if (this.Set(ref identificator, value, Comparand.Compare, IdentificatorChanged))
				{
					this.UpdateRemoteConnectState();
					this.UpdateNodeCommandsStates();
				}
			}
		}

		public string Password
		{
			get => password;
			set => this.Set(ref password, value, Comparand.CompareString, PasswordChanged);
		}

		public string PermanentPassword
		{
			get => permanentPassword;
			// The value is coerced before Set, so null or empty is never stored; assigning ""
			// stores the placeholder text.
			set => this.Set(ref permanentPassword, CoercePermanentPasswordValue(value), Comparand.CompareString, PermanentPasswordChanged);
		}

		private static string CoercePermanentPasswordValue(string value)
		{
			return string.IsNullOrEmpty(value) ? ConnectFormResources.PermanentPasswordIsEmpty : value;
		}

		public int? RemoteIdentificator
		{
			get => remoteIdentificator;
			set
			{
				// A new remote id clears the status text shown for the previous one, then
				// recomputes readiness and the flags; CanAddContactEx depends on whether this id
				// is already in the book.
				if (this.Set(ref remoteIdentificator, value, Comparand.Compare, RemoteIdentificatorChanged))
				{
					this.RemoteControlStatus = string.Empty;
					this.UpdateRemoteConnectState();
					this.UpdateNodeCommandsStates();
				}
			}
		}

		public string RemotePassword
		{
			get => remotePassword;
			set => this.Set(ref remotePassword, value, Comparand.CompareString, RemotePasswordChanged);
		}

		public string RemoteControlStatus
		{
			get => remoteControlStatus;
			set => this.Set(ref remoteControlStatus, value, Comparand.Compare, RemoteControlStatusChanged);
		}

		public object History => history;

		/// <summary>
		/// Copies "id/password"; for example, id 123456789 with password "abc" gives
		/// "123456789/abc". Nothing is copied while the local id is null.
		/// </summary>
		public void OnCopyClick(object sender, EventArgs e)
		{
			int? id = this.Identificator;
			if (id.HasValue)
				Clipboard.SetText($"{id.Value}/{this.Password}");
		}

		/// <summary>
		/// When the user closes the window and the config does not request exit, the close is
		/// cancelled and the window is only hidden. Other close reasons, such as an
		/// Application.Exit call, let the form close.
		/// </summary>
		public void FormClosingHandler(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing && !config.ExitOnFormClose)
			{
				e.Cancel = true;
				var site = ServiceProvider.GetService<IWindowSite>(serviceProvider);
				(site.Window as Form).Hide();
			}
		}

		public void FormClosedHandler(object sender, FormClosedEventArgs e)
		{
			Application.Exit();
		}

		public void OnSetPermanentPasswordClick(object sender, EventArgs e)
		{
			// The dialog is owned by the site window, and a SetPassword message is sent only when
			// Get returns true.
			if (PermanentPasswordManager.Get(ServiceProvider.GetService<IWindowSite>(serviceProvider).Window, out var password))
				sendMessage(new SetPassword(password, PasswordKind.Permanent));
		}

		public void OnClearPermanentPasswordClick(object sender, EventArgs e)
		{
			// Sends an empty string as the permanent password.
			sendMessage(new SetPassword(String.Empty, PasswordKind.Permanent));
		}

		/// <summary>
		/// Ready means a remote id is set and differs from the local id. With local 100, remote 100
		/// is not ready and remote 200 is ready; with a null local id, any remote id is ready.
		/// </summary>
		private void UpdateRemoteConnectState()
		{
			var isReady =
				RemoteIdentificator.HasValue &&
				RemoteIdentificator != this.Identificator;
			remoteConnect.IsReady = isReady;
			fileTransferConnect.IsReady = isReady;
		}

		private void ExecRemoteConnect(object param)
		{
			// Value is read without a check; the command's IsReady is false whenever
			// RemoteIdentificator is null, and the double-click path assigns it from a contact
			// first.
			sendMessage(new BeginRemoteControl(RemoteIdentificator.Value, RemotePassword));
		}

		private void ExecFileTransferConnect(object param)
		{
			sendMessage(new BeginFileTransferControl(RemoteIdentificator.Value, RemotePassword));
		}

		public AddressBook AddressBook => AddressBook.Instance;

		public Node SelectedNode
		{
			get => this.selectedNode;
			set
			{
				// Selecting a contact copies its id and password into the remote fields, which can
				// trigger their own updates; the flags are refreshed afterwards for the new
				// selection.
				if (this.Set(ref this.selectedNode, value, Comparand.Compare, SelectedNodeChangedEventArgs))
				{
					if (value is Contact contact)
					{
						this.SetRemoteData(contact);
					}
					this.UpdateNodeCommandsStates();
				}
			}
		}

		/// <summary>
		/// A folder can be added only under a selected folder or at the top level when nothing is
		/// selected; with a contact selected, nothing happens. The new folder becomes the selection
		/// before the book is saved.
		/// </summary>
		public void OnAddFolder(object sender, EventArgs e)
		{
			var parent = this.SelectedNode;
			if (parent is Folder ||
				parent is null)
			{
				var site = ServiceProvider.GetService<IWindowSite>(serviceProvider);
				if (AddressFolderForm.Add(site.Window, out var folder))
				{
					if (parent is Folder)
						((Folder)parent).Items.Add(folder);
					else
						this.AddressBook.Items.Add(folder);
					this.SelectedNode = folder;
					AddressBook.Save();
				}
			}
		}

		private void SetRemoteData(Contact c)
		{
			if (c != null)
			{
				this.RemoteIdentificator = c.Id;
				// A contact without a password yields an empty remote password instead of null.
				this.RemotePassword = c.Password ?? string.Empty;
			}
		}

		public void OnAddContact(object sender, EventArgs e)
			=> this.OnAddContact(false);

		private void OnAddContactEx(object sender, EventArgs e)
			=> this.OnAddContact(true);

		/// <summary>
		/// In plain mode a contact is added only under a selected folder or at the top level. In ex
		/// mode it is allowed with any selection, and the dialog is prefilled from the current
		/// remote id and password. When the selection is a contact, the new contact is inserted
		/// right after it in that contact's owner.
		/// </summary>
		private void OnAddContact(bool ex)
		{
			var parent = this.SelectedNode;
			if (parent is Folder ||
				parent is null || ex)
			{
				var site = ServiceProvider.GetService<IWindowSite>(serviceProvider);
				if (AddressContactForm.Add(site.Window, ex ? this.RemoteIdentificator : default, ex ? this.RemotePassword : null, out var contact))
				{
					if (parent is Folder)
						((Folder)parent).Items.Add(contact);
					else if (parent is Contact)
						parent.Owner.Items.AddAfter(contact, parent);
					else
						this.AddressBook.Items.Add(contact);
					this.SelectedNode = contact;
					// The new id is reported as added before the book is saved.
					this.addressBookChanged(new[] { contact.Id}, true);
					AddressBook.Save();
				}
			}
		}

		/// <summary>
		/// Only contact edits refresh the flags, since a changed id can change whether
		/// RemoteIdentificator is already in the book. An id change is reported as the old id
		/// removed and then the new id added.
		/// </summary>
		public void OnNodeEdit(object sender, EventArgs e)
		{
			if (this.SelectedNode is Folder folder)
			{
				if (AddressFolderForm.Edit(ServiceProvider.GetService<IWindowSite>(serviceProvider).Window, folder))
					AddressBook.Save();
			}
			else if (this.SelectedNode is Contact c)
			{
				var site = ServiceProvider.GetService<IWindowSite>(serviceProvider);
				var oldId = c.Id;
				if (AddressContactForm.Edit(site.Window, c))
				{
					if (oldId != c.Id)
					{
						this.addressBookChanged(new[] { oldId }, false);
						this.addressBookChanged(new[] { c.Id }, true);
					}
					AddressBook.Save();
					this.UpdateNodeCommandsStates();
				}
			}
		}

		public void OnNodeDelete(object sender, EventArgs e)
		{
			Node node = this.SelectedNode;
			// Nothing happens with no selection or with the root selected.
			if (node != null && !node.IsRoot)
			{
				Folder parent = node.Owner;
				// The contained ids are gathered before Delete, while the node still holds its
				// contents; selection then moves to the former owner folder.
				int[] idsOfInnerContacts = AddressBook.GetContacts(node);
				node.Delete();
				this.SelectedNode = parent;
				this.addressBookChanged(idsOfInnerContacts, false);
				AddressBook.Save();
			}
		}

		public bool CanAddFolder
		{
			get => canAddFolder;
			private set => this.Set(ref canAddFolder, value, Comparand.Compare, CanAddFolderChangedEventArgs);
		}

		/// <summary>
		/// Only the local id is checked here; whether the selection is a folder is checked in
		/// OnAddFolder itself.
		/// </summary>
		private bool CanAddFolderCore()
		{
			return
				this.Identificator != null;
		}

		public bool CanNodeEdit
		{
			get => canNodeEdit;
			private set => this.Set(ref canNodeEdit, value, Comparand.Compare, CanNodeEditChangedEventArgs);
		}

		private bool CanNodeEditCore()
		{
			return
				this.Identificator != null &&
				!(this.SelectedNode is null || this.SelectedNode.IsRoot);
		}

		/// <summary>
		/// Recomputes all five flags together; each private setter notifies only when its value
		/// actually changes.
		/// </summary>
		private void UpdateNodeCommandsStates()
		{
			this.CanAddFolder = this.CanAddFolderCore();
			this.CanAddContact = this.CanAddContactCore();
			this.CanAddContactEx = this.CanAddContactCore(true);
			this.CanNodeEdit = this.CanNodeEditCore();
			this.CanNodeDelete = this.CanNodeDeleteCore();
		}

		public bool CanNodeDelete
		{
			get => canNodeDelete;
			private set => this.Set(ref canNodeDelete, value, Comparand.Compare, CanNodeDeleteChangedEventArgs);
		}

		private bool CanNodeDeleteCore()
		{
			return
				this.Identificator != null &&
				!(this.SelectedNode is null || this.SelectedNode.IsRoot);
		}

		public bool CanAddContact
		{
			get => canAddContact;
			private set => this.Set(ref canAddContact, value, Comparand.Compare, CanAddContactChangedEventArgs);
		}

		public bool CanAddContactEx
		{
			get => canAddContactEx;
			private set => this.Set(ref canAddContactEx, value, Comparand.Compare, CanAddContactExChangedEventArgs);
		}

		/// <summary>
		/// Example trace with local id 5: a selected contact with ex false gives false. With ex
		/// true, remote id 7 gives true if Find(7) returns null and false if 7 is already in the
		/// book. A null remote id in ex mode gives false.
		/// </summary>
		public bool CanAddContactCore(bool ex = false)
		{
			if (this.Identificator != null)
			{
				var parent = this.SelectedNode;
				if (parent is Folder || parent is null || ex)
				{
					if (ex)
					{
						if (this.RemoteIdentificator is int id)
						{
							return null == this.AddressBook.Find(id);
						}
						else
						{
							return false;
						}
					}
					else
					{
						return true;
					}
				}
			}

			return false;
		}

		public void OnAddressTreeClick(object sender, EventArgs e)
		{
			if (sender is TreeView tree)
			{
				// The screen mouse position is converted to tree client coordinates before
				// HitTest.
				var info = tree.HitTest(tree.PointToClient(Control.MousePosition));
				if (info.Area == TreeViewHitTestArea.None)
				{
					// Clicking empty space clears the selection.
					this.SelectedNode = default;
				}
				else if (info.Area == TreeViewHitTestArea.Text)
				{
					// Clicking a contact's text reloads its remote data even when that node is
					// already selected, which the SelectedNode setter skips because the value did
					// not change.
					if (info.Node.Item is Contact c)
					{
						this.SetRemoteData(c);
					}
				}
			}
		}

		/// <summary>
		/// Double-clicking a contact's text loads its data and sends the remote-control request
		/// directly, without going through the command controller.
		/// </summary>
		private void OnAddressTreeMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (sender is TreeView tree)
			{
				var info = tree.HitTest(tree.PointToClient(Control.MousePosition));
				if (info.Area == TreeViewHitTestArea.Text)
				{
					if (info.Node.Item is Contact c)
					{
						this.SetRemoteData(c);
						this.ExecRemoteConnect(default);
					}
				}
			}
		}

		public void OnAddressTreeMouseDown(object sender, MouseEventArgs e)
		{
			// Only a left-button press arms a drag.
			if (e.Button == MouseButtons.Left)
				this.pin = e.Location;
		}

		private void OnAddressTreeMouseUp(object sender, MouseEventArgs e)
		{
			this.pin = default;
		}

		private void OnAddressTreeMouseMove(object sender, MouseEventArgs e)
		{
			if (this.pin is Point point)
			{
				if (sender is TreeView tree)
				{
					var p = point;
					// The hit test uses the pin point rather than the current location, so the
					// dragged node is the one under the original press.
					if (Shared.ShouldStartDrag(p, e.Location))
					{
						var info = tree.HitTest(p);
						if (info.Area == TreeViewHitTestArea.Text)
						{
							tree.DoDragDrop(info.Node, DragDropEffects.Move);
						}
					}
				}
			}
		}

		public void OnAddressTreeDragOver(object sender, DragEventArgs e)
		{
			if (sender is TreeView tree)
			{
				var info = tree.HitTest(tree.PointToClient(Control.MousePosition));
				if (info.Area == TreeViewHitTestArea.Text)
				{
					var tnode = e.Data.GetData(typeof(TreeViewNode)) as TreeViewNode;
					// Move is allowed only over a node's text and only when CanDrop accepts the
					// pair; anywhere else the effect is None.
					e.Effect = CanDrop(info.Node, tnode) ? DragDropEffects.Move : DragDropEffects.None;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
		}

		private void OnAddressTreeDragDrop(object sender, DragEventArgs e)
		{
			if (sender is TreeView tree)
			{
				var info = tree.HitTest(tree.PointToClient(Control.MousePosition));
				var tnode = e.Data.GetData(typeof(TreeViewNode)) as TreeViewNode;
				if (info.Area == TreeViewHitTestArea.Text &&
					CanDrop(info.Node, tnode))
				{ 
					object target = info.Node.Item;
					Node node = tnode.Item as Node;

					// The node is removed from its old owner before it is added to the target. A
					// folder target appends it; a contact target inserts it before that contact in
					// the contact's owner. Contact ids do not change, so addressBookChanged is not
					// called.
					node.Owner.Items.Remove(node);

					if (target is Folder)
					{
						((Folder)target).Items.Add(node);
					}
					else if (target is Contact)
					{
						Contact c = (Contact)target;
						c.Owner.Items.AddBefore(node, c);
					}

					AddressBook.Save();
				}
			}
		}

		private void OnAddressTreeQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Once the left button is released, the drag drops if the cursor is inside the tree's
			// client area and cancels otherwise; pin is cleared either way.
			if ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
			{
				var tree = (TreeView)sender;
				e.Action = tree.ClientRectangle.Contains(tree.PointToClient(Control.MousePosition)) ? DragAction.Drop : DragAction.Cancel;
				this.pin = default;
			}
		}

		/// <summary>
		/// Walks up from the target to reject dropping a node onto itself or any of its
		/// descendants, and rejects the node's current parent. Dragging folder A onto its child B
		/// visits B and then A, matches A, and returns false.
		/// </summary>
		private static bool CanDrop(ITreeViewNode target, TreeViewNode node)
		{
			if (!(target is null || node is null))
			{
				for (var n = target; n != null; n = n.Parent)
					if (n == node)
						return false;
				return target != node.Parent;
			}
			return false;
		}

		private static readonly PropertyChangedEventArgs LicenseTypeChangedEventArgs = new PropertyChangedEventArgs("LicenseType");
		private static readonly PropertyChangedEventArgs LicenseTextChangedEventArgs = new PropertyChangedEventArgs("LicenseText");

		/// <summary>
		/// The getter returns null while the field holds the initial NamedObject. A null value
		/// changes only LicenseText, so LicenseType keeps its previous value.
		/// </summary>
		public LicenseInfo LicenseInfo
		{
			get => licenseInfo as LicenseInfo;
			set
			{
				if (this.Set(ref licenseInfo, value, Comparand.Compare))
				{
					if (value is null)
					{
						this.LicenseText = RESX.LicenseNotFoundMessage;
					}
					else if (value.IsPermanent)
					{
						this.LicenseType = RESX.LicensePermanentCaption;
						if (value.Expired)
							this.LicenseText = $"{RESX.LicenseExpiredMessage} {value}";
						else
							this.LicenseText = $"{RESX.LicenseMessage} {value}";
					}
					else
					{
						this.LicenseType = RESX.LicenseTemporaryCaption;
						if (value.Expired)
							this.LicenseText = RESX.LicenseExpiredMessage ?? "";
						else
							this.LicenseText = RESX.LicenseMessage + " " + RESX.LicenseAfterCaption + " " + value.GetTempExpirationTime();
					}
				}
			}
		}
		/// <summary>
		/// Initialised to a NamedObject rather than null, so the first assigned value, even null,
		/// differs from the stored one.
		/// </summary>
		public object licenseInfo = new NamedObject("undefined");

		public string LicenseType
		{
			get => licenseType;
			private set => this.Set(ref licenseType, value, Comparand.Compare, LicenseTypeChangedEventArgs);
		}
		private string licenseType = string.Empty;

		public string LicenseText
		{
			get => licenseText;
			private set => this.Set(ref licenseText, value, Comparand.Compare, LicenseTextChangedEventArgs);
		}
		private string licenseText = string.Empty;

		/// <summary>
		/// Same toggle as OnInstallService, exposed under a second handler name.
		/// </summary>
		public void ExecControlService(object sender, EventArgs e)
		{
			this.OnInstallService(sender, e);
		}

		public void ExecOrder(object sender, EventArgs e)
		{
			OrderManager.Exec(ServiceProvider.GetService<IWin32Window>(serviceProvider), this.sendMessage);
		}

		public void ExecOpenPaymentPage(object sender, EventArgs e)
		{
			this.sendMessage(new RequestPaymentUrl());
		}

		public void ExecQueryLicenseInfo(object sender, EventArgs e)
		{
			this.sendMessage(new RequestLicenseInfo());
		}

		public void ShowLicenseInfo(ResponseLicenseInfo rli)
		{
			LicenseInfoManager.Show(ServiceProvider.GetService<IWin32Window>(serviceProvider), rli);
		}

		public void ExecTechSupport(object sender, EventArgs e)
		{
			AboutManager.Show(ServiceProvider.GetService<IWin32Window>(serviceProvider));
		}

		public void ExecAppExit(object sender, EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// Collapsing the left panel hides the right panel's collapse control, and expanding it
		/// shows that control again. The new state is also written back to uiOptions.
		/// </summary>
		public bool LeftCollapsed
		{
			get => leftCollapsed;
			set
			{
				if (this.leftCollapsed != value)
				{
					this.leftCollapsed = value;
					this.RightCollapseVisible = !value;
					this.uiOptions.LeftPanelCollapsed = value;
				}
			}
		}

		/// <summary>
		/// Mirrors LeftCollapsed: a collapsed right panel hides the left collapse control, and the
		/// state is written back to uiOptions.
		/// </summary>
		public bool RightCollapsed
		{
			get => rightCollapsed;
			set
			{
				if (this.rightCollapsed != value)
				{
					this.rightCollapsed = value;
					this.LeftCollapseVisible = !value;
					this.uiOptions.RightPanelCollapsed = value;
				}
			}
		}

		public event EventHandler LeftCollapseVisibleChanged
		{
			// Handlers are stored under a static key and raised through Invoke by
			// OnLeftCollapseVisibleChanged.
			add => this.AddHandler(LeftCollapseVisibleChangedEventKey, value);
			remove => this.RemoveHandler(LeftCollapseVisibleChangedEventKey, value);
		}

		public bool LeftCollapseVisible
		{
			get => leftCollapseVisible;
			set
			{
				// The event fires only on an actual change, so repeated assignments of the same
				// value stay silent.
				if (this.leftCollapseVisible != value)
				{
					this.leftCollapseVisible = value;
					this.OnLeftCollapseVisibleChanged(EventArgs.Empty);
				}
			}
		}

		public event EventHandler RightCollapseVisibleChanged
		{
			add => this.AddHandler(RightCollapseVisibleChangedEventKey, value);
			remove => this.RemoveHandler(RightCollapseVisibleChangedEventKey, value);
		}

		public bool RightCollapseVisible
		{
			get => rightCollapseVisible;
			set
			{
				if (this.rightCollapseVisible != value)
				{
					this.rightCollapseVisible = value;
					this.OnRightCollapseVisibleChanged(EventArgs.Empty);
				}
			}
		}

		private void OnLeftCollapseVisibleChanged(EventArgs e)
			=> this.Invoke(LeftCollapseVisibleChangedEventKey, e);

		private void OnRightCollapseVisibleChanged(EventArgs e)
			=> this.Invoke(RightCollapseVisibleChangedEventKey, e);
	}
}
