// Builds the rest of a command chain lazily, when a CommandDelegateCommand runs.
public delegate Command CommandDelegate(Command next);
