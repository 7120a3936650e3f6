/*
 * Declares two COM callback interfaces as embedded interop types that the program can implement.
 * The Guid and TypeIdentifier attributes let the runtime treat each one as the same type as any
 * interface with that GUID. Both are IUnknown-based, so calls go through the vtable by slot
 * position, and member order and signatures must match the COM definition exactly. ISwAddin covers
 * connecting and disconnecting, and the page handler receives control events keyed by an integer
 * Id.
 */
namespace SolidWorks.Interop.swpublished {
	/// <summary>
	/// Add-in contract: the host's application object arrives marshaled as IDispatch, so an
	/// implementation must cast it to a concrete interface before use.
	/// </summary>
	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.Guid("DA306A0D-EAC5-4406-8610-B1DA805D9270")]
	[System.Runtime.InteropServices.TypeIdentifier]
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISwAddin {
		/// <summary>
		/// Both parameters are marked In, so nothing flows back to the caller except the bool
		/// result.
		/// </summary>
		bool ConnectToSW([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] System.Object ThisSW, [System.Runtime.InteropServices.In] System.Int32 Cookie);
		bool DisconnectFromSW();
	}

	/// <summary>
	/// Every member here sits in a fixed vtable slot, so adding, removing or reordering members
	/// shifts each later slot and sends calls to the wrong method.
	/// </summary>
	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.Guid("46BB87B4-AFF4-4E3F-B77E-B459356F660C")]
	[System.Runtime.InteropServices.TypeIdentifier]
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPropertyManagerPage2Handler9 {
		void AfterActivation();
		/// <summary>
		/// Reason arrives as a raw Int32 rather than an enum, so handlers must compare it against
		/// numeric codes.
		/// </summary>
		void OnClose([System.Runtime.InteropServices.In] System.Int32 Reason);
		void AfterClose();
		bool OnHelp();
		bool OnPreviousPage();
		bool OnNextPage();
		bool OnPreview();
		void OnWhatsNew();
		void OnUndo();
		void OnRedo();
		/// <summary>
		/// Most control events carry only an Int32 Id to tell controls apart, so one implementation
		/// serves every control on the page and must branch on Id.
		/// </summary>
		bool OnTabClicked([System.Runtime.InteropServices.In] System.Int32 Id);
		void OnGroupExpand([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] bool Expanded);
		void OnGroupCheck([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] bool Checked);
		void OnCheckboxCheck([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] bool Checked);
		void OnOptionCheck([System.Runtime.InteropServices.In] System.Int32 Id);
		void OnButtonPress([System.Runtime.InteropServices.In] System.Int32 Id);
		/// <summary>
		/// Text crosses as a BSTR passed In by value, so changing it inside the handler has no
		/// effect on the caller.
		/// </summary>
		void OnTextboxChanged([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] System.String Text);
		void OnNumberboxChanged([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Double Value);
		void OnComboboxEditChanged([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] System.String Text);
		void OnComboboxSelectionChanged([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Int32 Item);
		void OnListboxSelectionChanged([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Int32 Item);
		void OnSelectionboxFocusChanged([System.Runtime.InteropServices.In] System.Int32 Id);
		void OnSelectionboxListChanged([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Int32 Count);
		void OnSelectionboxCalloutCreated([System.Runtime.InteropServices.In] System.Int32 Id);
		void OnSelectionboxCalloutDestroyed([System.Runtime.InteropServices.In] System.Int32 Id);
		/// <summary>
		/// ItemText is the only in/out string, marshaled both ways by ref so that a value assigned
		/// here returns to the caller; Selection arrives as an IDispatch object and SelType as a
		/// raw Int32.
		/// </summary>
		bool OnSubmitSelection([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] System.Object Selection, [System.Runtime.InteropServices.In] System.Int32 SelType, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref System.String ItemText);
		System.Int32 OnActiveXControlCreated([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] bool Status);
		void OnSliderPositionChanged([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Double Value);
		void OnSliderTrackingCompleted([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Double Value);
		bool OnKeystroke([System.Runtime.InteropServices.In] System.Int32 Wparam, [System.Runtime.InteropServices.In] System.Int32 Message, [System.Runtime.InteropServices.In] System.Int32 Lparam, [System.Runtime.InteropServices.In] System.Int32 Id);
		void OnPopupMenuItem([System.Runtime.InteropServices.In] System.Int32 Id);
		void OnPopupMenuItemUpdate([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] ref System.Int32 retval);
		void OnGainedFocus([System.Runtime.InteropServices.In] System.Int32 Id);
		void OnLostFocus([System.Runtime.InteropServices.In] System.Int32 Id);
		System.Int32 OnWindowFromHandleControlCreated([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] bool Status);
		void OnListboxRMBUp([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Int32 PosX, [System.Runtime.InteropServices.In] System.Int32 PosY);
		/// <summary>
		/// As with the slider pair above, number boxes get a per-change call and a separate
		/// tracking-completed call, both carrying a Double value.
		/// </summary>
		void OnNumberBoxTrackingCompleted([System.Runtime.InteropServices.In] System.Int32 Id, [System.Runtime.InteropServices.In] System.Double Value);
	}
}
