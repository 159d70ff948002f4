// Browser side of Link.openWindow (DllImport "__Internal"): opens the URL in a new window.
mergeInto(LibraryManager.library, {
	openWindow: function (url) {
		window.open(UTF8ToString(url));
	}
});
