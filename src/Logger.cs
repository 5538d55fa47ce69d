/*
 * Names the single logging category, General, that log calls pass as their logger.
 */
namespace MessageCenter;

public enum Logger
{
    General,
}
