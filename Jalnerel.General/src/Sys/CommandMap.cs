/*
 * Dispatches a token array to the first registered command whose path matches it token for token,
 * where a path segment starting with '.' matches any token and the tokens it matched are passed to
 * an argument-taking action.
 */
using System;
using System.Collections.Generic;

namespace Jalnerel.General.Sys {
	public class CommandDef {
		public string[] path;
		public Action action;
		public Action<string[]> argsAction;
	}

	public class CommandMap {
		List<CommandDef> commands = new List<CommandDef>();

		public IReadOnlyList<CommandDef> Commands {
			get {
				return commands;
			}
		}

		public void Add(string[] path, Action action) {
			CommandDef cdef = new CommandDef() {
				action = action,
				path = path
			};
			commands.Add(cdef);
		}

		public void Add(string[] path, Action<string[]> argsAction) {
			CommandDef cdef = new CommandDef() {
				argsAction = argsAction,
				path = path
			};
			commands.Add(cdef);
		}

		// returns true if a command was run
		public bool Run(string[] args) {
			// Checked in registration order, so an earlier broad pattern hides later ones of the
			// same length.
			foreach (CommandDef cmd in commands) {
				if (this.MatchCommand(cmd, args)) {
					RunCommand(cmd, args);
					return true;
				}
			}
			return false;
		}

		void RunCommand(CommandDef command, string[] args) {
			if (command.action != null) {
				command.action();
				return;
			}
			// find any wildcards
			List<string> wildcards = new List<string>();
			// Example: path {"user", ".name", "rm"} with args {"user", "bob", "rm"} calls
			// argsAction with {"bob"}.
			for (int i = 0; i < command.path.Length; i++) {
				if (command.path[i].StartsWith(".")) {
					wildcards.Add(args[i]);
				}
			}
			command.argsAction(wildcards.ToArray());
		}

		bool MatchCommand(CommandDef command, string[] args) {
			// Lengths must be equal, so a path cannot accept extra trailing tokens.
			if (command.path.Length != args.Length) {
				return false;
			}
			for (int i = 0; i < command.path.Length; i++) {
				if (command.path[i].StartsWith(".")) {
					continue;
				}

				if (command.path[i] != args[i]) {
					return false;
				}
			}
			return true;
		}
	}
}
