-- Brings the process named by the first argument to the front.
-- Usage: osascript FocusHandler.scpt <process name>
on run argv
	set processName to item 1 of argv
	tell application "System Events"
		set frontmost of process processName to true
	end tell
end run
