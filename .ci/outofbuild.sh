#!/usr/bin/env bash
# Rewrites src/OutOfBuild.props: starts from every src/ file in the build, then removes each file
# that reports an error, pass by pass, until the rest builds.
cd "$(git rev-parse --show-toplevel)"
props=src/OutOfBuild.props
write() { { echo '<Project>'; echo '  <ItemGroup>'; sort -u "$1" | sed 's#.*#    <Compile Remove="&" />#'; echo '  </ItemGroup>'; echo '</Project>'; } > $props; }
out=$(mktemp); : > "$out"
write "$out"
for i in $(seq 1 40); do
  errs=$(dotnet build src/Civilization.csproj -v q -nologo -clp:NoSummary 2>&1 | grep -E ': error [A-Z]+[0-9]+')
  files=$(echo "$errs" | grep -oP '^\S*?/src/\K[^(]+\.cs(?=\()' | sort -u)
  [ -z "$errs" ] && { echo "builds, $(wc -l < "$out") files out"; break; }
  [ -z "$files" ] && { echo "$errs" | head; exit 1; }
  echo "pass $i: $(echo "$files" | wc -l) more out"
  echo "$files" >> "$out"; write "$out"
done
